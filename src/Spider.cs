/*
 * Implements the spider enemy, which path-finds toward the player but takes rest turns at random
 * intervals. ProcessDecision sets rest for the following turn from a roll that grows likelier the
 * longer the spider has moved, and a resting turn keeps it still. DrawFrame shows walking frames
 * or the resting cell, and Draw adds rising Z marks while it rests. intelligenceLevel comes from
 * the saved difficulty.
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
    public class Spider : Enemy
    {
        public int intelligenceLevel;
        /// <summary>
        /// Moves since the last rest. It is added to the roll range, so each move makes a rest more
        /// likely.
        /// </summary>
        public int turnsSinceRest = 0;

        /// <summary>
        /// Copy of rest taken only near the end of a step, so the sprite switches to resting after
        /// the walk finishes.
        /// </summary>
        private bool goingToRest = false;

        private bool rest = false; // Force a rest
        protected Texture2D restingZ;
        protected int restAnimation = 0;

        public Spider(Point start)
            : base(start)
        {
            // Higher difficulty lowers the level, which makes rests rarer through the roll in
            // ProcessDecision.
            intelligenceLevel = 12 - SaveData.Difficulty;
        }

        #region Title Stuff

        /// <summary>
        /// Gets a (semi-)random name and description for the spider from Profiles/Spiders
        /// </summary>
        public override void NameMe()
        {
            string[] profiles = new string[0];
            using (StreamReader sr = new StreamReader(TitleContainer.OpenStream("Profiles/Spiders/ProfileList.txt")))
            {
                string total = sr.ReadToEnd();
                profiles = total.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            }
            int index = random.Next(profiles.Length);
            using (StreamReader sr = new StreamReader(TitleContainer.OpenStream("Profiles/Spiders/" + profiles[index] + ".txt")))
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
            AudioManager.SpiderHit();
            base.Attacked();
        }

        public override void LoadContent(ContentManager content)
        {
            BaseSpriteTexture = content.Load<Texture2D>("Entities/Spider");
            restingZ = content.Load<Texture2D>("Entities/Z");
            frame = new RenderTarget2D(graphicsDevice, 30, 30);
        }

        /// <summary>
        /// Spiders chase the player, but they rest periodically
        /// </summary>
        public override void ProcessDecision(Player player, List<Enemy> enemies, int[,] tiles)
        {
            moveDirection = PathFind(player, this, enemies, tiles, 10);
            // With no path, the spider skips and rests next turn; turnsSinceRest is not touched.
            if (moveDirection == MoveDirection.Still)
            {
                rest = true;
                Skip();
            }
            else
            {
                if (!rest)
                {
                    if (moveDirection == MoveDirection.Up)
                        MoveUp();
                    else if (moveDirection == MoveDirection.Down)
                        MoveDown();
                    else if (moveDirection == MoveDirection.Left)
                        MoveLeft();
                    else if (moveDirection == MoveDirection.Right)
                        MoveRight();
                    else
                        Skip();
                }
                else
                {
                    moveDirection = MoveDirection.Still;
                    StayStill();
                }

                // A result of 8 or more starts a rest next turn. Example at level 12: with
                // turnsSinceRest 0 the roll is 0 to 11, a rest on 4 of 12; after 4 moves it is 0
                // to 15, a rest on 8 of 16. At level 8 or below, the first roll can never reach 8.
                if (random.Next(intelligenceLevel + turnsSinceRest) < 8)
                {
                    turnsSinceRest++;
                    rest = false;
                }
                else
                {
                    turnsSinceRest = 0;
                    rest = true;
                }
            }
        }

        #endregion Update

        #region Draw

        public override void DrawFrame(SpriteBatch spriteBatch)
        {
            DrawFrameBegin(spriteBatch);

            if (Health > 0)
            {
                // Nine walk rows cover one step; progress 1 wraps back to row 0.
                int spriteIndex = (int)(MoveProgress * 9) % 9;
                if (MoveProgress > 0.9f)
                    goingToRest = rest;
                if (!goingToRest)
                    spriteBatch.Draw(SpriteTexture, Vector2.Zero,
                        new Rectangle(0, 30 * spriteIndex, 30, 30), Color.White);
                else
                    spriteBatch.Draw(SpriteTexture, Vector2.Zero,
                        new Rectangle(30, 0, 30, 30), Color.White);
            }
            else
            {
                // Death frames come from column 60: row (int)(9d) for d up to 1, with alpha
                // falling to 135.
                spriteBatch.Draw(SpriteTexture, Vector2.Zero,
                    new Rectangle(60, (int)((9) * deathAnimation) * 30, 30, 30), new Color(255, 255, 255, 255 - (int)(deathAnimation * 120f)));
                if (deathAnimation < 1)
                    deathAnimation += 0.04f;
                else
                    deathAnimation = 1f;
            }

            DrawFrameEnd(spriteBatch);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (ShowHealthBar)
            {
                spriteBatch.Draw(frame, Position, Color.White);
                if (rest)
                {
                    // restAnimation counts Draw calls while resting. Three Z marks start 40 calls
                    // apart, each repeats every 120 calls, and each drifts one pixel right and up
                    // per 5 calls from (15, 22). Alpha 250 - 2z - max(0, 220 - 22z) fades in then
                    // out: z = 1 gives 50, z = 10 gives 230 and z = 119 gives 12.
                    restAnimation++;
                    for (int i = 0; i < 3; i++)
                    {
                        int zTime = restAnimation - i * 40;
                        if (zTime > 0)
                        {
                            zTime = zTime % 120;

                            spriteBatch.Draw(
                                restingZ,
                                new Vector2(Position.X + 15 + zTime / 5, Position.Y + 22 - zTime / 5),
                                new Color(255, 255, 255, 250 - (zTime * 2) - Math.Max(0, 220 - (zTime * 22))));
                        }
                    }
                }
                else
                    restAnimation = 0;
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
