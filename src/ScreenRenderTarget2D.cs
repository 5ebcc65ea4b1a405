/*
 * Owns the single 1280x720 off-screen render target and a short screen-motion effect, either a
 * shift in one direction or a random shake. A Shift or Shake call starts an effect only while the
 * screen is still; Update advances offsetProgress by 0.1 per call and returns to still once it
 * reaches 1, after about ten updates. GameMain reads XOffset, YOffset and Rotation when drawing
 * the target. Initialize must be called before Get returns a target.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace DarkHeartDungeon
{
    public static class ScreenRenderTarget2D
    {
        private static RenderTarget2D target;

        private static Random random = new Random();
        /// <summary>
        /// Progress of the current effect, from 0 to 1.
        /// </summary>
        private static float offsetProgress = 0.0f;
        private const float distance = 4.0f;

        private enum ScreenDirection { STILL, SHAKE, LEFT, RIGHT, UP, DOWN };
        private static ScreenDirection screenDirection = ScreenDirection.STILL;

        public static void Initialize(GraphicsDevice graphics)
        {
            target = new RenderTarget2D(graphics, 1280, 720);
        }

        public static RenderTarget2D Get()
        {
            return target;
        }

        /// <summary>
        /// A shift follows a triangle curve, 0.5 - |0.5 - p|, scaled by distance 4, so it peaks at
        /// 2 px when p is 0.5. For example, p = 0.3 gives 1.2, which truncates to 1; LEFT negates
        /// the value.
        /// </summary>
        public static int XOffset
        {
            get
            {
                if (screenDirection == ScreenDirection.STILL || screenDirection == ScreenDirection.UP || screenDirection == ScreenDirection.DOWN)
                    return 0;
                else if (screenDirection == ScreenDirection.LEFT)
                    return (int)((0.5f - Math.Abs(0.5f - offsetProgress)) * -distance);
                else if (screenDirection == ScreenDirection.RIGHT)
                    return (int)((0.5f - Math.Abs(0.5f - offsetProgress)) * distance);
                else if (screenDirection == ScreenDirection.SHAKE)
                    return (4 - random.Next(9));
                else
                    return 0;
            }
        }

        public static int YOffset
        {
            get
            {
                if (screenDirection == ScreenDirection.STILL || screenDirection == ScreenDirection.LEFT || screenDirection == ScreenDirection.RIGHT)
                    return 0;
                else if (screenDirection == ScreenDirection.UP)
                    return (int)((0.5f - Math.Abs(0.5f - offsetProgress)) * -distance);
                else if (screenDirection == ScreenDirection.DOWN)
                    return (int)((0.5f - Math.Abs(0.5f - offsetProgress)) * distance);
                else if (screenDirection == ScreenDirection.SHAKE)
                    return (3 - random.Next(7));
                return 0;
            }
        }

        public static float Rotation
        {
            get
            {
                if (screenDirection == ScreenDirection.SHAKE)
                {
                    // The rotation is -16 to 16 thousandths of a radian, so at most about 0.016.
                    return (16 - (random.Next(33))) * 0.001f;
                }
                return 0;
            }
        }

        public static void Update()
        {
            if (screenDirection == ScreenDirection.STILL)
            {
                offsetProgress = 0.0f;
                return;
            }

            // The step is a float, so the exact number of updates to reach 1 can vary by one.
            offsetProgress += 0.1f;
            if (offsetProgress >= 1.0f)
            {
                offsetProgress = 0.0f;
                screenDirection = ScreenDirection.STILL;
            }
        }

        public static void ShiftLeft()
        {
            // A shift requested while another effect is running is ignored, not queued.
            if (screenDirection == ScreenDirection.STILL)
                screenDirection = ScreenDirection.LEFT;
        }

        public static void ShiftRight()
        {
            if (screenDirection == ScreenDirection.STILL)
                screenDirection = ScreenDirection.RIGHT;
        }

        public static void ShiftUp()
        {
            if (screenDirection == ScreenDirection.STILL)
                screenDirection = ScreenDirection.UP;
        }

        public static void ShiftDown()
        {
            if (screenDirection == ScreenDirection.STILL)
                screenDirection = ScreenDirection.DOWN;
        }

        /// <summary>
        /// Shake is ignored while any effect is active; it lasts the same number of updates as a
        /// shift, with new random values on each read.
        /// </summary>
        public static void Shake()
        {
            if (screenDirection == ScreenDirection.STILL)
                screenDirection = ScreenDirection.SHAKE;
        }
    }
}
