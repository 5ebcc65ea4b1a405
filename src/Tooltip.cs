/*
 * Draws a single boxed text tooltip near a screen point. Callers pass the point and text to Render
 * during the frame. Draw shows the tooltip once and then clears both, so it must be requested
 * again every frame to stay visible.
 */
#region Using Statements


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

#endregion

namespace DarkHeartDungeon
{
    public static class Tooltip
    {
        private static SpriteFont font;
        private static Texture2D tooltipComponents;

        /// <summary>
        /// Pending request. Point.Zero doubles as the empty marker, so a tooltip requested at
        /// exactly (0,0) is never shown.
        /// </summary>
        private static Point point;
        private static string text;

        public static void LoadContent(ContentManager content)
        {
            font = content.Load<SpriteFont>("Interface/GameFont");
            tooltipComponents = content.Load<Texture2D>("Interface/TooltipComponents");
        }

        /// <summary>
        /// A later call in the same frame replaces an earlier one, so only the last request before
        /// Draw is drawn.
        /// </summary>
        public static void Render(Point p, string t)
        {
            point = p;
            text = t;
        }

        /// <summary>
        /// Empty; all the work happens in Render and Draw.
        /// </summary>
        public static void Update()
        {
        }

        public static void Draw(SpriteBatch spriteBatch)
        {
            if (point != Point.Zero && text != null)
            {
                // Width and height are the measured text size. The box adds a 4 pixel border on
                // each side, making it width+8 by height+8.
                int width = (int)font.MeasureString(text).X;
                int height = (int)font.MeasureString(text).Y;

                // Tries above-left, above-right, below-left, then below-right of the point, taking
                // the first where the box (the text plus 8) fits inside a 1280x720 screen with a
                // 30 pixel gap plus a small margin. For a 200x40 text at (100, 300), above-left
                // fails since 100 < 233, so it moves to (130, 230). If none fits, the point stays
                // where it is.
                if (point.X > width + 33 && point.Y > height + 33)
                    point += new Point(-width - 30, -height - 30);
                else if (point.X + width + 41 < 1280 && point.Y > height + 33)
                    point += new Point(30, -height - 30);
                else if (point.X > width + 33 && point.Y + height + 41 < 720)
                    point += new Point(-width - 30, 30);
                else if (point.X + width + 41 < 1280 && point.Y + height + 41 < 720)
                    point += new Point(30, 30);

                // A nine-slice box from a 12x12 sheet of 4x4 cells. The corners stay 4x4, the edge
                // cells stretch to the text width or height, and the centre cell fills the text
                // area.
                spriteBatch.Draw(tooltipComponents, new Rectangle(point.X, point.Y, 4, 4), new Rectangle(0, 0, 4, 4), Color.White);
                spriteBatch.Draw(tooltipComponents, new Rectangle(point.X + 4, point.Y, width, 4), new Rectangle(4, 0, 4, 4), Color.White);
                spriteBatch.Draw(tooltipComponents, new Rectangle(point.X + width + 4, point.Y, 4, 4), new Rectangle(8, 0, 4, 4), Color.White);
                spriteBatch.Draw(tooltipComponents, new Rectangle(point.X, point.Y + 4, 4, height), new Rectangle(0, 4, 4, 4), Color.White);
                spriteBatch.Draw(tooltipComponents, new Rectangle(point.X + 4, point.Y + 4, width, height), new Rectangle(4, 4, 4, 4), Color.White);
                spriteBatch.Draw(tooltipComponents, new Rectangle(point.X + width + 4, point.Y + 4, 4, height), new Rectangle(8, 4, 4, 4), Color.White);
                spriteBatch.Draw(tooltipComponents, new Rectangle(point.X, point.Y + height + 4, 4, 4), new Rectangle(0, 8, 4, 4), Color.White);
                spriteBatch.Draw(tooltipComponents, new Rectangle(point.X + 4, point.Y + height + 4, width, 4), new Rectangle(4, 8, 4, 4), Color.White);
                spriteBatch.Draw(tooltipComponents, new Rectangle(point.X + width + 4, point.Y + height + 4, 4, 4), new Rectangle(8, 8, 4, 4), Color.White);
                spriteBatch.DrawString(font, text, new Vector2(point.X + 4, point.Y + 4), Color.White);
            }

            // Cleared after every Draw, whether or not anything was drawn, so a request lasts one
            // frame.
            point = Point.Zero;
            text = null;
        }
    }
}
