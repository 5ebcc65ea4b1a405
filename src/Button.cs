/*
 * Draws and drives clickable menu buttons that all read one shared per-frame click flag.
 * InputUpdate copies ControlHelper.Pressed into that static flag once per frame. Each button's
 * Update then tests the cursor against its rectangle and invokes its delegate, and Draw fades the
 * hover and click highlights. Button is a single wide button. CombinedButton and
 * CombinedIconButton turn it into a stepper row: a label, two 44x44 arrow boxes and a value (text
 * or icon) between them, with callbacks that can disable either arrow. Textures and font are
 * static fields, so the static LoadContent methods must run before any Draw.
 */
#region Using Statements

using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

#endregion

namespace DarkHeartDungeon
{
    /// <summary>
    /// A single button. Its hit box is fixed at construction; transitionOffset only moves where it
    /// is drawn, not where clicks land.
    /// </summary>
    public class Button
    {
        protected string text;
        protected Rectangle rectangle;
        protected int transitionOffset;

        protected Function onClick;
        /// <summary>
        /// Shared by every Button and subclass instance. It is true only on the frame where
        /// InputUpdate saw ControlHelper.Pressed, so every button reads the same press in that
        /// frame.
        /// </summary>
        protected static bool justClicked;

        protected static Texture2D buttonTexture;
        protected static SpriteFont gameFont;

        /// <summary>
        /// Hover brightness, from 0 to maxValueChange in steps of 11. It is added to a base grey of
        /// 145, so the tint runs from 145 to 255. Button advances it in Draw; the two-part
        /// subclasses advance it in Update.
        /// </summary>
        protected int mouseOver;
        protected const int maxValueChange = 110;

        /// <summary>
        /// Alpha of the green click flash. It is set to 240 on a click and lowered by 20 per Draw,
        /// so it fades out over 12 draws.
        /// </summary>
        protected int clickAnimation;

        /// <summary>
        /// Layout spacing. textSpace is the gap from the label's X to the left arrow box, and
        /// innerSpace is the gap between the two arrow boxes; innerSpace is also reused as the 230
        /// grey of value text. buttonSpace and buttonHeight are the size of a plain Button.
        /// </summary>
        public const int textSpace = 310;
        public const int innerSpace = 230;
        public const int buttonSpace = 210;
        public const int buttonHeight = 44;

        public Button(string t, Point p, Function f)
        {
            text = t;
            // p is the top-left corner. Subclasses replace this rectangle with their own arrow
            // box.
            rectangle = new Rectangle(p.X, p.Y, buttonSpace, buttonHeight);
            onClick = f;
        }

        /// <summary>
        /// The top Y of the button.
        /// </summary>
        public int Top
        {
            get { return rectangle.Y; }
        }

        public static void LoadContent(ContentManager content)
        {
            buttonTexture = content.Load<Texture2D>("Interface/Button");
            gameFont = content.Load<SpriteFont>("Interface/GameFont");
        }

        /// <summary>
        /// Must run once per frame before the buttons' Update. It clears the flag first, so a press
        /// counts for one frame only.
        /// </summary>
        public static void InputUpdate()
        {
            justClicked = false;

            if (ControlHelper.Pressed)
                justClicked = true;
        }

        /// <summary>
        /// Pixels subtracted from every drawn X, so a positive value slides the button left; the
        /// default of 0 puts it back.
        /// </summary>
        public void SetOffset(int offset = 0)
        {
            transitionOffset = offset;
        }

        public virtual void Update()
        {
            // On a click inside the box it plays the click sound, invokes onClick and starts the
            // flash; the return skips the hover sound on that frame. The hover sound plays while
            // mouseOver is still 0, which for this class lasts until the next Draw raises it.
            if (rectangle.Contains(ControlHelper.Position))
            {
                if (justClicked)
                {
                    AudioManager.Click();
                    onClick();
                    clickAnimation = 240;
                    return;
                }
                else if (mouseOver == 0)
                    AudioManager.MouseOver();
            }
        }

        public virtual void Draw(SpriteBatch spriteBatch)
        {
            // Hover ramps here: up by 11 per draw to 110 while the cursor is over the box (99
            // becomes 110 and stops there), and back down to 0 otherwise.
            if (rectangle.Contains(ControlHelper.Position))
            {
                if (mouseOver < maxValueChange)
                    mouseOver += 11;
            }
            else if (mouseOver > 0)
                mouseOver -= 11;

            if (clickAnimation > 0)
                clickAnimation -= 20;

            // Two layers from the sheet. The upper 100x30 cell is tinted grey by hover, then the
            // lower cell is tinted green with clickAnimation as its alpha to show the flash.
            spriteBatch.Draw(buttonTexture, new Rectangle(rectangle.X - transitionOffset, rectangle.Y, rectangle.Width, rectangle.Height), new Rectangle(0, 0, 100, 30), new Color(145 + mouseOver, 145 + mouseOver, 145 + mouseOver, 255));
            spriteBatch.Draw(buttonTexture, new Rectangle(rectangle.X - transitionOffset, rectangle.Y, rectangle.Width, rectangle.Height), new Rectangle(0, 30, 100, 30), new Color(130, 255, 130, clickAnimation));
            spriteBatch.DrawString(gameFont, text, new Vector2(rectangle.X + 8 - transitionOffset, rectangle.Y + 4), new Color(innerSpace, innerSpace, innerSpace, 255));
        }
    }

    /// <summary>
    /// A stepper row: the label sits at the given point, the left arrow box 310 pixels to its right
    /// and the right arrow box 230 beyond that, with the string from innerData centred between
    /// them. onClick (f1) belongs to the left box and onClick2 (f2) to the right.
    /// </summary>
    public class CombinedButton : Button
    {
        protected Rectangle rectangle2;

        protected Function onClick2;

        /// <summary>
        /// min disables the left arrow and max the right one while they return true. Either may be
        /// null, which leaves that arrow always enabled.
        /// </summary>
        protected EnabledFunction min;
        protected EnabledFunction max;

        protected int mouseOver2;

        protected int clickAnimation2;

        protected static Texture2D combinedButtonTexture;
        protected DataFunction innerData;
        public CombinedButton(string t, Point p, EnabledFunction e1, Function f1, DataFunction i, Function f2, EnabledFunction e2): base(t, p, f1)
        {
            // Replaces the base rectangle, so rectangle now means the left arrow box. For p.X =
            // 100 it spans X 410 to 454 and rectangle2 spans 640 to 684, so the two never overlap
            // and a click hits at most one.
            rectangle = new Rectangle(p.X + textSpace, p.Y, 44, 44);
            rectangle2 = new Rectangle(p.X + textSpace + innerSpace, p.Y, 44, 44);
            innerData = i;
            onClick2 = f2;
            min = e1;
            max = e2;
        }

        /// <summary>
        /// Hides Button.LoadContent. It fills this class's own combinedButtonTexture and also sets
        /// the shared gameFont. CombinedIconButton has a separate texture field and needs its own
        /// call.
        /// </summary>
        public static new void LoadContent(ContentManager content)
        {
            combinedButtonTexture = content.Load<Texture2D>("Interface/CombinedButton");
            gameFont = content.Load<SpriteFont>("Interface/GameFont");
        }

        public override void Update()
        {
            // The enable callbacks are checked once per update. A disabled arrow takes no clicks,
            // and its hover value decays just as when the cursor is away.
            bool working = true;
            bool working2 = true;

            if (min != null && min())
                working = false;

            if (max != null && max())
                working2 = false;

            if (working && rectangle.Contains(ControlHelper.Position))
            {
                if (justClicked)
                {
                    AudioManager.Click();
                    onClick();
                    clickAnimation = 240;
                }
                else if (mouseOver < maxValueChange)
                {
                    // Unlike Button, hover ramps here rather than in Draw, so the hover sound
                    // plays only on the step from 0 to 11.
                    if (mouseOver == 0)
                        AudioManager.MouseOver();
                    mouseOver += 11;
                }
            }
            else if (mouseOver > 0)
                mouseOver -= 11;

            if (working2 && rectangle2.Contains(ControlHelper.Position))
            {
                if (justClicked)
                {
                    AudioManager.Click();
                    onClick2();
                    clickAnimation2 = 240;
                    return;
                }
                else if (mouseOver2 < maxValueChange)
                {
                    if (mouseOver2 == 0)
                        AudioManager.MouseOver();
                    mouseOver2 += 11;
                    return;
                }
            }
            else if (mouseOver2 > 0)
                mouseOver2 -= 11;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (clickAnimation > 0)
                clickAnimation -= 20;
            if (clickAnimation2 > 0)
                clickAnimation2 -= 20;

            Color color1 = new Color(145 + mouseOver, 145 + mouseOver, 145 + mouseOver, 255);
            Color color2 = new Color(145 + mouseOver2, 145 + mouseOver2, 145 + mouseOver2, 255);

            // A disabled arrow draws both its box and its arrow glyph in dark grey 30, which
            // overrides the hover tint.
            if (min != null && min())
                color1 = new Color(30, 30, 30);
            if (max != null && max())
                color2 = new Color(30, 30, 30);

            spriteBatch.Draw(combinedButtonTexture, new Rectangle(rectangle.X - transitionOffset, rectangle.Y, rectangle.Width, rectangle.Height), new Rectangle(0, 0, 30, 30), color1);
            spriteBatch.Draw(combinedButtonTexture, new Rectangle(rectangle.X - transitionOffset, rectangle.Y, rectangle.Width, rectangle.Height), new Rectangle(0, 30, 30, 30), new Color (130, 255, 130, clickAnimation));

            spriteBatch.Draw(combinedButtonTexture, new Rectangle(rectangle2.X - transitionOffset, rectangle2.Y, rectangle2.Width, rectangle2.Height), new Rectangle(0, 0, 30, 30), color2);
            spriteBatch.Draw(combinedButtonTexture, new Rectangle(rectangle2.X - transitionOffset, rectangle2.Y, rectangle2.Width, rectangle2.Height), new Rectangle(0, 30, 30, 30), new Color (130, 255, 130, clickAnimation2));

            // rectangle.X minus textSpace gets back to the original p.X, so the label starts at
            // the point the row was built with.
            spriteBatch.DrawString(gameFont, text, new Vector2(rectangle.X - textSpace - transitionOffset, rectangle.Y + 4), new Color(230, 230, 230, 255));

            spriteBatch.DrawString(gameFont, "<", new Vector2(rectangle.X + 10 - transitionOffset, rectangle.Y + 4), color1);
            // Centres the value: the midpoint of the two box X values, plus 22 (half a 44 box),
            // minus half the measured width. With boxes at 410 and 640 and a 40 pixel string, X =
            // 525 + 22 - 20 = 527, before the offset is applied.
            spriteBatch.DrawString(gameFont, innerData(), new Vector2((rectangle.X + rectangle2.X) / 2 + 22 - (gameFont.MeasureString(innerData()).X / 2) - transitionOffset, rectangle.Y + 4), new Color(innerSpace, innerSpace, innerSpace, 255));
            spriteBatch.DrawString(gameFont, ">", new Vector2(rectangle2.X + 10 - transitionOffset, rectangle.Y + 4), color2);
        }
    }

    /// <summary>
    /// The same stepper as CombinedButton, but the middle shows a frame from the icon sheet, picked
    /// by the index that innerData returns.
    /// </summary>
    public class CombinedIconButton : Button
    {
        protected Rectangle rectangle2;

        protected Function onClick2;

        protected int mouseOver2;

        protected int clickAnimation2;

        protected static Texture2D combinedButtonTexture;
        protected IndexFunction innerData;
        protected Texture2D icon;

        protected EnabledFunction min;
        protected EnabledFunction max;

        public CombinedIconButton(string t, Point p, EnabledFunction e1, Function f1, IndexFunction d, Texture2D i, Function f2, EnabledFunction e2): base(t, p, f1)
        {
            rectangle = new Rectangle(p.X + textSpace, p.Y, 44, 44);
            rectangle2 = new Rectangle(p.X + textSpace + innerSpace, p.Y, 44, 44);
            innerData = d;
            icon = i;
            onClick2 = f2;
            min = e1;
            max = e2;
        }

        public static new void LoadContent(ContentManager content)
        {
            combinedButtonTexture = content.Load<Texture2D>("Interface/CombinedButton");
            gameFont = content.Load<SpriteFont>("Interface/GameFont");
        }

        public override void Update()
        {
            bool working = true;
            bool working2 = true;

            if (min != null && min())
                working = false;

            if (max != null && max())
                working2 = false;

            if (working && rectangle.Contains(ControlHelper.Position))
            {
                if (justClicked)
                {
                    AudioManager.Click();
                    onClick();
                    clickAnimation = 240;
                }
                else if (mouseOver < maxValueChange)
                {
                    if (mouseOver == 0)
                        AudioManager.MouseOver();
                    mouseOver += 11;
                }
            }
            else if (mouseOver > 0)
                mouseOver -= 11;

            if (working2 && rectangle2.Contains(ControlHelper.Position))
            {
                if (justClicked)
                {
                    AudioManager.Click();
                    onClick2();
                    clickAnimation2 = 240;
                    return;
                }
                else if (mouseOver2 < maxValueChange)
                {
                    if (mouseOver2 == 0)
                        AudioManager.MouseOver();
                    mouseOver2 += 11;
                    return;
                }
            }
            else if (mouseOver2 > 0)
                mouseOver2 -= 11;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (clickAnimation > 0)
                clickAnimation -= 20;
            if (clickAnimation2 > 0)
                clickAnimation2 -= 20;

            Color color1 = new Color(145 + mouseOver, 145 + mouseOver, 145 + mouseOver, 255);
            Color color2 = new Color(145 + mouseOver2, 145 + mouseOver2, 145 + mouseOver2, 255);

            if (min != null && min())
                color1 = new Color(30, 30, 30);
            if (max != null && max())
                color2 = new Color(30, 30, 30);

            spriteBatch.Draw(combinedButtonTexture, new Rectangle(rectangle.X - transitionOffset, rectangle.Y, rectangle.Width, rectangle.Height), new Rectangle(0, 0, 30, 30), color1);
            spriteBatch.Draw(combinedButtonTexture, new Rectangle(rectangle.X - transitionOffset, rectangle.Y, rectangle.Width, rectangle.Height), new Rectangle(0, 30, 30, 30), new Color (130, 255, 130, clickAnimation));

            spriteBatch.Draw(combinedButtonTexture, new Rectangle(rectangle2.X - transitionOffset, rectangle2.Y, rectangle2.Width, rectangle2.Height), new Rectangle(0, 0, 30, 30), color2);
            spriteBatch.Draw(combinedButtonTexture, new Rectangle(rectangle2.X - transitionOffset, rectangle2.Y, rectangle2.Width, rectangle2.Height), new Rectangle(0, 30, 30, 30), new Color (130, 255, 130, clickAnimation2));

            spriteBatch.DrawString(gameFont, text, new Vector2(rectangle.X - textSpace - transitionOffset, rectangle.Y + 4), new Color(230, 230, 230, 255));

            spriteBatch.DrawString(gameFont, "<", new Vector2(rectangle.X + 10 - transitionOffset, rectangle.Y + 4), color1);
            // The frame is drawn 60x60, centred by the same midpoint minus 30, and 2 pixels above
            // the row. The source X is index times 60 with a 30x30 sample, so index 2 reads from X
            // 120.
            spriteBatch.Draw(icon, new Rectangle((rectangle.X + rectangle2.X) / 2 + 22 - 30 - transitionOffset, rectangle.Y - 2, 60, 60), new Rectangle(innerData() * 60, 0, 30, 30), new Color(230, 230, 230, 255));
            spriteBatch.DrawString(gameFont, ">", new Vector2(rectangle2.X + 10 - transitionOffset, rectangle.Y + 4), color2);
        }
    }
}
