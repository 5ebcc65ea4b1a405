/*
 * Runs an on-screen five-zone pad at fixed screen coordinates. InputUpdate turns a press from
 * ControlHelper into one of five one-frame flags, read through the properties. Draw shows the pad
 * with a fading highlight on the zone pressed last. Flags and light levels are static and shared,
 * and InputUpdate must run once per frame before the flags are read.
 */
#region Using Statements

using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

#endregion

namespace DarkHeartDungeon
{
    public static class DirectionalPad
    {
        static Texture2D texture;

        /// <summary>
        /// Each flag is true only for the InputUpdate call that saw the press; the next call clears
        /// it.
        /// </summary>
        static bool up = false;
        static bool down = false;
        static bool left = false;
        static bool right = false;
        static bool still = false;

        /// <summary>
        /// Highlight alphas. Each is set to 250 on a press and lowered by 10 per InputUpdate call,
        /// so a highlight fades over 25 calls.
        /// </summary>
        static int upLight = 0;
        static int downLight = 0;
        static int leftLight = 0;
        static int rightLight = 0;
        static int stillLight = 0;

        public static bool Up { get { return up; } }
        public static bool Down { get { return down; } }
        public static bool Left { get { return left; } }
        public static bool Right { get { return right; } }
        public static bool Still { get { return still; } }

        public static void LoadContent(ContentManager content)
        {
            texture = content.Load<Texture2D>("Interface/DirectionalPad");
        }

        public static void InputUpdate()
        {
            up = false;
            down = false;
            left = false;
            right = false;
            still = false;

            if (upLight > 0)
                upLight -= 10;
            if (downLight > 0)
                downLight -= 10;
            if (leftLight > 0)
                leftLight -= 10;
            if (rightLight > 0)
                rightLight -= 10;
            if (stillLight > 0)
                stillLight -= 10;

            if (ControlHelper.Pressed)
            {
                // Hit zones are 96x96 and sit 2 pixels inside each drawn 100x100 cell, so a press
                // on a cell border hits nothing. The else-if chain picks at most one zone.
                if (new Rectangle(1072, 402, 96, 96).Contains(ControlHelper.Position))
                {
                    up = true;
                    upLight = 250;
                }
                else if (new Rectangle(1072, 602, 96, 96).Contains(ControlHelper.Position))
                {
                    down = true;
                    downLight = 250;
                }
                else if (new Rectangle(972, 502, 96, 96).Contains(ControlHelper.Position))
                {
                    left = true;
                    leftLight = 250;
                }
                else if (new Rectangle(1172, 502, 96, 96).Contains(ControlHelper.Position))
                {
                    right = true;
                    rightLight = 250;
                }
                else if (new Rectangle(1072, 502, 96, 96).Contains(ControlHelper.Position))
                {
                    still = true;
                    stillLight = 250;
                }
            }
        }

        public static void Draw(SpriteBatch spriteBatch)
        {
            // The base pad is the 150x150 sheet cell drawn at double size with alpha 210. Each
            // overlay below is a 50x50 cell scaled to 100x100 with its light value as alpha, so it
            // is invisible at 0.
            spriteBatch.Draw(texture, new Rectangle(970, 400, 300, 300), new Rectangle(0, 0, 150, 150), new Color(255, 255, 255, 210));
            spriteBatch.Draw(texture, new Rectangle(1070, 400, 100, 100), new Rectangle(200, 0, 50, 50), new Color(255, 255, 255, upLight));
            spriteBatch.Draw(texture, new Rectangle(1070, 600, 100, 100), new Rectangle(200, 100, 50, 50), new Color(255, 255, 255, downLight));
            spriteBatch.Draw(texture, new Rectangle(970, 500, 100, 100), new Rectangle(150, 50, 50, 50), new Color(255, 255, 255, leftLight));
            spriteBatch.Draw(texture, new Rectangle(1170, 500, 100, 100), new Rectangle(250, 50, 50, 50), new Color(255, 255, 255, rightLight));
            spriteBatch.Draw(texture, new Rectangle(1070, 500, 100, 100), new Rectangle(200, 50, 50, 50), new Color(255, 255, 255, stillLight));
        }
    }
}
