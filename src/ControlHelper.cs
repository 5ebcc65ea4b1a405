using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace DarkHeartDungeon
{
    /// <summary>
    /// A static class containing the game control information.
    /// </summary>
    public static class ControlHelper
    {
        private static KeyboardState ks, oks; //keyboard state and original keyboard state
        private static MouseState ms, oms; //mouse state and original mouse state
        private static TouchCollection tc; //touch collection
        
        /// <summary>
        /// The correct X position of the mouse/touch.
        /// </summary>
        public static int X{get; private set;}
        
        /// <summary>
        /// The correct Y position of the mouse/touch display.
        /// </summary>
        public static int Y{get; private set;}
        
        /// <summary>
        /// The correct position of the mouse/touch.
        /// </summary>
        public static Point Position
        {
            get{return new Point(X, Y);}
        }
        
        /// <summary>
        /// Is the mouse/touch currently being held?
        /// </summary>
        public static bool Pressed{get; private set;} //this is for the mouse and touch
        
        /// <summary>
        /// Has the mouse/touch just been released?
        /// </summary>
        public static bool Released{get; private set;} //this is for the mouse and touch
        
        /// <summary>
        /// Updates the controls.
        /// </summary>
        public static void Update()
        {
            ks = Keyboard.GetState();
            ms = Mouse.GetState();
            tc = TouchPanel.GetState();
            
            Point temp = ScreenHelper.ScaleMousePosition(ms.Position);
            X = temp.X; Y = temp.Y;	
            // Pressed and Released are edges: true only on the frame the left button changes
            // state.
            Pressed = ms.LeftButton == ButtonState.Pressed && oms.LeftButton == ButtonState.Released;
            Released = ms.LeftButton == ButtonState.Released && oms.LeftButton == ButtonState.Pressed;
            
            // Touches override the mouse values, and with several touches the last one in the
            // collection wins.
            for(int i = 0; i < tc.Count; i++)
            {
                temp = ScreenHelper.ScaleMousePosition(new Point((int)tc[i].Position.X, (int)tc[i].Position.Y));
                X = temp.X; Y = temp.Y;
                Pressed = tc[i].State == TouchLocationState.Pressed;
                Released = tc[i].State == TouchLocationState.Released;
            }
            
            // The previous states are kept so the next frame can detect button edges.
            oks = ks;
            oms = ms;
        }
    }
}
