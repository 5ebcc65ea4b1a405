/*
 * Implements the eye enemy, which wanders mostly at random and shows its next step in advance by
 * sliding its pupil toward it. Each decision carries out the direction chosen at the previous
 * decision, then rolls a new one against intelligenceLevel; only high rolls use path-finding.
 * ConstantUpdate eases the pupil toward the pending direction between steps, and DrawFrame paints
 * the body and then the tinted pupil at that offset. The eye acts only when PathFind toward the
 * player returns something other than Still.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace DarkHeartDungeon
{
    public class Eye : Enemy
    {
        /// <summary>
        /// Upper bound of the decision roll. Raising it adds rolls above 10, the only ones that
        /// path-find, and EyeBossManager raises it.
        /// </summary>
        public int intelligenceLevel = 12;
        /// <summary>
        /// Pixels the pupil moves per update along each axis.
        /// </summary>
        const float pupilMoveAmount = 0.25f;
        /// <summary>
        /// Pupil offset in pixels inside the 30-by-30 frame; the targets are 0 or ±2 on each axis.
        /// </summary>
        Vector2 pupilPosition = Vector2.Zero;

        public Eye(Point start)
            : base(start)
        {
            // Starting with Still means the first decision stays in place while it picks a real
            // direction.
            nextDirection = MoveDirection.Still;
            lookDirection = MoveDirection.Still;
        }

        #region Title Stuff

        /// <summary>
        /// Gets a (semi-)random name and description for the eye from Profiles/Eyes
        /// </summary>
        public override void NameMe()
        {
            // Same profile format as Bat.NameMe: a name line, a description line and an optional
            // extra description line.
            string[] profiles = new string[0];
            using (StreamReader sr = new StreamReader(TitleContainer.OpenStream("Profiles/Eyes/ProfileList.txt")))
            {
                string total = sr.ReadToEnd();
                profiles = total.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            }
            int index = random.Next(profiles.Length);
            using (StreamReader sr = new StreamReader(TitleContainer.OpenStream("Profiles/Eyes/" + profiles[index] + ".txt")))
            {
                name = sr.ReadLine();
                description = sr.ReadLine();
                if (!sr.EndOfStream)
                    description += "\n" + sr.ReadLine();
            }
        }
        #endregion

        #region Update

        public override void Attacked()
        {
            AudioManager.EyeHit();
            base.Attacked();
        }

        public override void LoadContent(ContentManager content)
        {
            BaseSpriteTexture = content.Load<Texture2D>("Entities/Eye");
            frame = new RenderTarget2D(graphicsDevice, 30, 30);
        }

        public override void ProcessDecision(Player player, List<Enemy> enemies, int[,] tiles)
        {
            // A Still result from PathFind (called with 4) makes the eye skip its turn. Any other
            // result only unlocks the turn; the step itself comes from nextDirection.
            if (PathFind(player, this, enemies, tiles, 4) != MoveDirection.Still)
            {
                if (nextDirection == MoveDirection.Up)
                    MoveUp();
                else if (nextDirection == MoveDirection.Down)
                    MoveDown();
                else if (nextDirection == MoveDirection.Left)
                    MoveLeft();
                else if (nextDirection == MoveDirection.Right)
                    MoveRight();
                else if (nextDirection == MoveDirection.Still)
                    StayStill();

                // Roll table for the next step: 1 or 3 Up, 2 or 4 Down, 5 or 7 Left, 6 or 8 Right,
                // above 10 path-find with 10, and 0, 9 or 10 Still. Example at level 12 (rolls 0
                // to 11): 8 of 12 give random steps, 3 stay still and 1 path-finds.
                int testValue = random.Next(intelligenceLevel);
                if (testValue == 1 || testValue == 3)
                    nextDirection = MoveDirection.Up;
                else if (testValue == 2 || testValue == 4)
                    nextDirection = MoveDirection.Down;
                else if (testValue == 5 || testValue == 7)
                    nextDirection = MoveDirection.Left;
                else if (testValue == 6 || testValue == 8)
                    nextDirection = MoveDirection.Right;
                else if (testValue > 10)
                    nextDirection = PathFind(player, this, enemies, tiles, 10);
                else
                    nextDirection = MoveDirection.Still;
            }
            else
                Skip();
        }

        public override void ConstantUpdate(Player player, List<Enemy> enemies, int[,] tiles, int[,] light, Point mousePosition)
        {
            // The pupil moves only at progress 0 or in the last 5% of a step, so it shifts while
            // the eye is at rest rather than mid-move.
            if (MoveProgress > 0.95f || MoveProgress == 0)
                UpdatePupilPosition();
            base.ConstantUpdate(player, enemies, tiles, light, mousePosition);
        }

        public override void ResetMoveDirection()
        {
            base.ResetMoveDirection();
        }

        /// <summary>
        /// Pupil tint; BossEye overrides it to red while it is invulnerable.
        /// </summary>
        protected virtual Color EyeColor
        {
            get { return new Color(0, 170, 40, 255); }
        }

        /// <summary>
        /// Steps each pupil axis 0.25 toward its target and stops once within 0.1 of it: Still
        /// (0,0), Down (0,2), Up (0,-2), Left (-2,0), Right (2,0). Example from the centre toward
        /// Right: X goes 0.25, 0.5 and on to 2.0 over eight calls, then lies inside 1.9 to 2.1 and
        /// stays there.
        /// </summary>
        private void UpdatePupilPosition()
        {
            if (nextDirection == MoveDirection.Still)
            {
                if (pupilPosition.X > 0.1f)
                    pupilPosition.X -= pupilMoveAmount;
                else if (pupilPosition.X < -0.1f)
                    pupilPosition.X += pupilMoveAmount;

                if (pupilPosition.Y > 0.1f)
                    pupilPosition.Y -= pupilMoveAmount;
                else if (pupilPosition.Y < -0.1f)
                    pupilPosition.Y += pupilMoveAmount;
            }
            else if (nextDirection == MoveDirection.Down)
            {
                if (pupilPosition.X > 0.1f)
                    pupilPosition.X -= pupilMoveAmount;
                else if (pupilPosition.X < -0.1f)
                    pupilPosition.X += pupilMoveAmount;

                if (pupilPosition.Y > 2.1f)
                    pupilPosition.Y -= pupilMoveAmount;
                else if (pupilPosition.Y < 1.9f)
                    pupilPosition.Y += pupilMoveAmount;
            }
            else if (nextDirection == MoveDirection.Up)
            {
                if (pupilPosition.X > 0.1f)
                    pupilPosition.X -= pupilMoveAmount;
                else if (pupilPosition.X < -0.1f)
                    pupilPosition.X += pupilMoveAmount;

                if (pupilPosition.Y > -1.9f)
                    pupilPosition.Y -= pupilMoveAmount;
                else if (pupilPosition.Y < -2.1f)
                    pupilPosition.Y += pupilMoveAmount;
            }
            else if (nextDirection == MoveDirection.Left)
            {
                if (pupilPosition.X > -1.9)
                    pupilPosition.X -= pupilMoveAmount;
                else if (pupilPosition.X < -2.1f)
                    pupilPosition.X += pupilMoveAmount;

                if (pupilPosition.Y > 0.1f)
                    pupilPosition.Y -= pupilMoveAmount;
                else if (pupilPosition.Y < -0.1f)
                    pupilPosition.Y += pupilMoveAmount;
            }
            else if (nextDirection == MoveDirection.Right)
            {
                if (pupilPosition.X > 2.1f)
                    pupilPosition.X -= pupilMoveAmount;
                else if (pupilPosition.X < 1.9f)
                    pupilPosition.X += pupilMoveAmount;

                if (pupilPosition.Y > 0.1f)
                    pupilPosition.Y -= pupilMoveAmount;
                else if (pupilPosition.Y < -0.1f)
                    pupilPosition.Y += pupilMoveAmount;
            }
        }
        
        Vector2 PupilPosition
        {
            get { return pupilPosition; }
        }

        #endregion

        #region Draw

        public override void DrawFrame(SpriteBatch spriteBatch)
        {
            DrawFrameBegin(spriteBatch);

            if (Health <= 0)
            {
                // Dying uses column 0 rows (int)((d - 0.1) * 5) and alpha 255 - d*140; d grows by
                // 0.04 after drawing until it reaches 1. Example: d = 0 truncates -0.5 to row 0, d
                // = 0.52 gives row 2 with alpha 183, and d = 1 gives row 4.
                spriteBatch.Draw(SpriteTexture, Vector2.Zero, new Rectangle(0, 30 * (int)((deathAnimation - 0.1f) * 5f), 30, 30), new Color(255, 255, 255, 255 - (int)(deathAnimation * 140f)));
                if (deathAnimation < 1)
                    deathAnimation += 0.04f;
                else
                    deathAnimation = 1f;
            }
            else
                spriteBatch.Draw(SpriteTexture, Vector2.Zero, new Rectangle(0, 0, 30, 30), Color.White);

            // The outline amount is set to zero and the outline effect's Off pass applied before
            // the pupil is drawn. The pupil comes from column 30 at its offset, tinted with
            // EyeColor, and is drawn even while the eye is dying.
            outlineEffect.Parameters["outlineAmount"].SetValue(0f);
            outlineEffect.Techniques[0].Passes["Off"].Apply();
            spriteBatch.Draw(SpriteTexture, PupilPosition, new Rectangle(30, 0, 30, 30), EyeColor);

            DrawFrameEnd(spriteBatch);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Same presentation as Bat.Draw: the plain frame plus a health bar, or the frame
            // through the shell effect.
            if (ShowHealthBar)
            {
                spriteBatch.Draw(frame, Position, Color.White);
                DrawHealthBar(spriteBatch);
            }
            else
            {
                shellEffect.Parameters["shellAnimation"].SetValue(shellAnimation);
                shellEffect.Techniques[0].Passes[0].Apply();
                spriteBatch.Draw(frame, Position, Color.White);
                shellEffect.Techniques[0].Passes["Off"].Apply();
            }
        }
        #endregion
    }
}
