/*
 * Converts window pixel coordinates into the fixed 1280x720 space of the render target, using the
 * window bound by GameMain; in a 640x360 window, (320, 180) becomes (640, 360). A zero-size window
 * or an unbound window gives Point.Zero.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace DarkHeartDungeon
{
    public static class ScreenHelper
    {
        private static GraphicsDeviceManager graphics;
        private static GameWindow window;
        
        public static void Bind(GraphicsDeviceManager g, GameWindow w)
        {
            graphics = g;
            window = w;
        }

        public static Point ScaleMousePosition(Point mousePosition)
        {
            try
            {
                if(window.ClientBounds.Width > 0 && window.ClientBounds.Height > 0)
                    return new Point(mousePosition.X * 1280 / window.ClientBounds.Width, mousePosition.Y * 720 / window.ClientBounds.Height);
                else
                    return Point.Zero;
            }
            catch (NullReferenceException){return Point.Zero;}
        }
    }
}
