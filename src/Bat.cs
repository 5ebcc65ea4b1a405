/*
 * Defines the bat enemy, a boss-map variant and an empty manager for it. A bat flies straight
 * along a row or column and turns counter-clockwise when the tile ahead is not zero. Its Update
 * lets it take up to two steps before it reports the move finished, soft-resetting between steps.
 * The boss variant ignores walls, wraps across a sixteen-column strip, always reports itself alive
 * and heals fully on every update. Drawing copies a 30-by-30 cell from the sprite sheet into the
 * frame, then draws that frame either with a health bar or through the shell effect.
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
    public class Bat : Enemy
    {
        /// <summary>
        /// Number of completed steps after which Update reports the bat's move as finished.
        /// </summary>
        protected const int maxTurns = 2;
        /// <summary>
        /// Steps completed since the last ResetMoveDirection; SoftResetMoveDirection leaves it
        /// untouched, so it accumulates across the steps of one move.
        /// </summary>
        protected int turnsCount = 0;
        /// <summary>
        /// When true, a step that set AttackTarget ends the move early, even if fewer than maxTurns
        /// steps were made; BossBat turns this off.
        /// </summary>
        protected virtual bool StopOnAttack
        {
            get { return true; }
        }

        #region Update

        /// <summary>
        /// Heading kept between decisions; ProcessDecision keeps flying this way until the tile
        /// ahead is blocked, then rotates it.
        /// </summary>
        protected MoveDirection lastMoveDirection = MoveDirection.Right;

        /// <summary>
        /// Movement animation variables
        /// </summary>
        protected float frameCount = .5f;
        /// <summary>
        /// Sign of the per-update change to frameCount: +1 climbs through the wing rows and -1
        /// descends.
        /// </summary>
        protected int direction = 1;

        /// <summary>
        /// Plays the bat hit sound before the shared Enemy handling runs.
        /// </summary>
        public override void Attacked()
        {
            AudioManager.BatHit();
            base.Attacked();
        }

        /// <summary>
        /// Numeric start heading: 0 Right, 1 Up, 2 Left, 3 Down, and any other value Right. The
        /// order matches the turn sequence in ProcessDecision, so code n+1 is the heading after one
        /// turn from code n.
        /// </summary>
        public Bat(Point start, int startingDirection = 0)
            : base(start)
        {
            MovementSpeed = 0.1f;
            switch (startingDirection)
            {
                case 0:
                    lastMoveDirection = MoveDirection.Right;
                    break;
                case 1:
                    lastMoveDirection = MoveDirection.Up;
                    break;
                case 2:
                    lastMoveDirection = MoveDirection.Left;
                    break;
                case 3:
                    lastMoveDirection = MoveDirection.Down;
                    break;
                default:
                    lastMoveDirection = MoveDirection.Right;
                    break;
            }
        }
        /// <summary>
        /// Letter form of the start heading: 'r', 'u', 'l', 'd'; any other character, including
        /// upper case, falls back to Right.
        /// </summary>
        public Bat(Point start, char startingDirection = 'r')
            : base(start)
        {
            MovementSpeed = 0.1f;
            switch (startingDirection)
            {
                case 'r':
                    lastMoveDirection = MoveDirection.Right;
                    break;
                case 'u':
                    lastMoveDirection = MoveDirection.Up;
                    break;
                case 'l':
                    lastMoveDirection = MoveDirection.Left;
                    break;
                case 'd':
                    lastMoveDirection = MoveDirection.Down;
                    break;
                default:
                    lastMoveDirection = MoveDirection.Right;
                    break;
            }
        }

        #region Title Stuff

        /// <summary>
        /// Gets a (semi-)random name and description for the bat from Profiles/Bats
        /// </summary>
        public override void NameMe()
        {
            string[] profiles = new string[0];
            // The list file names one profile per line. Entries are split on CRLF with blanks
            // dropped, so a list saved with bare LF endings comes back as a single entry.
            using (StreamReader sr = new StreamReader(TitleContainer.OpenStream("Profiles/Bats/ProfileList.txt")))
            {
                string total = sr.ReadToEnd();
                profiles = total.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            }
            // Picks one listed profile uniformly at random.
            int index = random.Next(profiles.Length);
            // Profile layout: line one is the name and line two the description. An optional third
            // line is appended to the description after a newline, and any later lines are
            // ignored.
            using (StreamReader sr = new StreamReader(TitleContainer.OpenStream("Profiles/Bats/" + profiles[index] + ".txt")))
            {
                name = sr.ReadLine();
                description = sr.ReadLine();
                if (!sr.EndOfStream)
                    description += "\n" + sr.ReadLine();
            }
        }
        #endregion

        public override void LoadContent(ContentManager content)
        {
            BaseSpriteTexture = content.Load<Texture2D>("Entities/Bat");
            // frame is the 30-by-30 surface that Draw places at Position; its size matches the
            // sheet cells DrawFrame copies.
            frame = new RenderTarget2D(graphicsDevice, 30, 30);
        }


        /// <summary>
        /// Bats only move in a certain direction, rotating 90 degrees counter-clockwise whenever it reaches an obstacle
        /// </summary>
        public override void ProcessDecision(Player player, List<Enemy> enemies, int[,] tiles)
        {
            // Tests the tile one step ahead in the current heading, where zero counts as open; Up
            // lowers Y and Down raises it. On a blocked tile the heading rotates one step and the
            // bat moves that new way in the same call. Example: heading Right at (4,6) with
            // tiles[5,6] = 1 sets Up and calls MoveUp toward (4,5).
            if (lastMoveDirection == MoveDirection.Right)
            {
                if (tiles[OldPosition.X + 1, OldPosition.Y] == 0)
                    MoveRight();
                else
                {
                    lastMoveDirection = MoveDirection.Up;
                    MoveUp();
                }
            }
            else if (lastMoveDirection == MoveDirection.Up)
            {
                if (tiles[OldPosition.X, OldPosition.Y - 1] == 0)
                    MoveUp();
                else
                {
                    lastMoveDirection = MoveDirection.Left;
                    MoveLeft();
                }
            }
            else if (lastMoveDirection == MoveDirection.Left)
            {
                if (tiles[OldPosition.X - 1, OldPosition.Y] == 0)
                    MoveLeft();
                else
                {
                    lastMoveDirection = MoveDirection.Down;
                    MoveDown();
                }
            }
            else if (lastMoveDirection == MoveDirection.Down)
            {
                if (tiles[OldPosition.X, OldPosition.Y + 1] == 0)
                    MoveDown();
                else
                {
                    lastMoveDirection = MoveDirection.Right;
                    MoveRight();
                }
            }
            else
                lastMoveDirection = MoveDirection.Right;
        }

        /// <summary>
        /// Prepares another step inside the same move by clearing the attack target, the chosen
        /// direction and the progress. Unlike ResetMoveDirection, it skips the base reset and keeps
        /// turnsCount.
        /// </summary>
        private void SoftResetMoveDirection()
        {
            AttackTarget = null;
            moveDirection = MoveDirection.Undecided;
            MoveProgress = 0;
        }

        public override void ResetMoveDirection()
        {
            base.ResetMoveDirection();
            // A full reset between moves also restarts the step count.
            turnsCount = 0;
        }

        /// <summary>
        /// Each step that base.Update reports complete raises turnsCount. Example with StopOnAttack
        /// true: the first step finishes with no target, turnsCount is 1, so the bat soft-resets
        /// and returns false to keep stepping. The second step finishes, turnsCount is 2, and true
        /// is returned. A step that sets AttackTarget returns true at once.
        /// </summary>
        public override bool Update(Player player, List<Enemy> enemies, int[,] tiles)
        {
            bool moveComplete = base.Update(player, enemies, tiles);
            if (moveComplete)
            {
                turnsCount++;
                if ((turnsCount >= maxTurns) || (StopOnAttack && AttackTarget != null))
                    return true;
                else
                {
                    SoftResetMoveDirection();
                    return false;
                }
            }
            return moveComplete;
        }

        public override void ConstantUpdate(Player player, List<Enemy> enemies, int[,] tiles, int[,] light, Point mousePosition)
        {
            /*
             * Animates the bat with a pathing sort of function, factoring in time and speed in a 
             * function between 0.5 and 2.5.
             */
            frameCount += .4f * direction;
            // From 0.5 the counter rises through 0.9, 1.3, 1.7, 2.1 and 2.5, where direction
            // flips, then falls back to 0.5, where it flips again. DrawFrame truncates these to
            // rows 0, 0, 1, 1, 2, 2, so each wing row is held for about two updates.
            if (frameCount >= 2.3f)
                direction = -1;
            if (frameCount <= .7f)
                direction = 1;
            base.ConstantUpdate(player, enemies, tiles, light, mousePosition);
        }

        #endregion

        #region Draw

        public override void DrawFrame(SpriteBatch spriteBatch)
        {
            DrawFrameBegin(spriteBatch);

            if (Health > 0)
            {
                // Sheet column 0 holds flight rows facing left; Right uses the same cell flipped
                // horizontally. Other look directions draw no body in this branch.
                if (lookDirection == MoveDirection.Left)
                    spriteBatch.Draw(SpriteTexture, Vector2.Zero, new Rectangle(0, (int)frameCount * 30, 30, 30), Color.White);
                else if (lookDirection == MoveDirection.Right)
                    spriteBatch.Draw(SpriteTexture, Vector2.Zero, new Rectangle(0, (int)frameCount * 30, 30, 30), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.FlipHorizontally, 0);
            }
            else
            {
                // The death run takes about 25 calls. deathAnimation climbs by 0.04 to a cap of 1
                // and picks rows (int)(d*4), 0 to 4, of the second column, while alpha drops by up
                // to 110. Example: d = 0.52 gives row 2 and alpha 198.
                deathAnimation += 0.04f;
                if (deathAnimation > 1)
                    deathAnimation = 1f;
                if (lookDirection == MoveDirection.Left)
                    spriteBatch.Draw(SpriteTexture, Vector2.Zero, new Rectangle(30, (int)(deathAnimation * 4) * 30, 30, 30), new Color(255, 255, 255, 255 - (int)(deathAnimation * 110f)));
                else if (lookDirection == MoveDirection.Right)
                    spriteBatch.Draw(SpriteTexture, Vector2.Zero, new Rectangle(30, (int)(deathAnimation * 4f) * 30, 30, 30), new Color(255, 255, 255, 255 - (int)(deathAnimation * 110f)), 0, Vector2.Zero, 1f, SpriteEffects.FlipHorizontally, 0);
            }

            DrawFrameEnd(spriteBatch);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // With a health bar, the frame is drawn plainly. Otherwise it is drawn through the
            // shell effect with the current shellAnimation, and the effect is switched back with
            // its Off pass afterwards.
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

    /// <summary>
    /// Represents a bat that moves across the boss map
    /// </summary>
    public class BossBat : Bat
    {
        /// <summary>
        /// Heading codes follow Bat's constructors; the speed repeats Bat's 0.1.
        /// </summary>
        public BossBat(Point start, int startingDirection = 0)
            : base(start, startingDirection)
        {
            MovementSpeed = 0.1f;
        }
        public BossBat(Point start, char startingDirection = 'r')
            : base(start, startingDirection)
        {
            MovementSpeed = 0.1f;
        }
        /// <summary>
        /// Always false, so Draw always takes the shell-effect path for boss bats.
        /// </summary>
        public override bool ShowHealthBar
        {
            get { return false; }
        }
        /// <summary>
        /// Always reports alive, and Update refills health on every call, so damage does not
        /// accumulate.
        /// </summary>
        public override bool Alive
        {
            get { return true; }
        }
        public override bool DoesCollision
        {
            get { return false; }
        }
        /// <summary>
        /// Without the early stop, each move runs until turnsCount reaches maxTurns.
        /// </summary>
        protected override bool StopOnAttack
        {
            get { return false; }
        }
        /// <summary>
        /// Flies straight in the start heading without testing tiles; this method never changes the
        /// heading.
        /// </summary>
        public override void ProcessDecision(Player player, List<Enemy> enemies, int[,] tiles)
        {
            if (lastMoveDirection == MoveDirection.Right)
                MoveRight();
            else if (lastMoveDirection == MoveDirection.Left)
                MoveLeft();
            else if (lastMoveDirection == MoveDirection.Down)
                MoveDown();
            else if (lastMoveDirection == MoveDirection.Up)
                MoveUp();
        }

        public override bool Update(Player player, List<Enemy> enemies, int[,] tiles)
        {
            // Health is refilled before anything else. Leaving the column range 0 to 15 on either
            // side moves both positions to the opposite edge and counts as a step toward maxTurns.
            // Example: a bat heading Left that has stepped to X = -1 is placed at X = 15 on both
            // positions, and turnsCount rises by one before base.Update runs.
            Health = MaximumHealth;
            if (NewPosition.X < 0)
            {
                NewPosition = new Point(15, NewPosition.Y);
                OldPosition = new Point(15, OldPosition.Y);
                turnsCount++;
            }
            else if (NewPosition.X > 15)
            {
                NewPosition = new Point(0, NewPosition.Y);
                OldPosition = new Point(0, OldPosition.Y);
                turnsCount++;
            }

            return base.Update(player, enemies, tiles);
        }
    }

    /// <summary>
    /// Holds the boss bats. Its Update does nothing and Active never reports false.
    /// </summary>
    public class BatBossManager : BossManager
    {
        public List<BossBat> bossBats;

        public BatBossManager()
        {
            bossBats = new List<BossBat>();
        }
        public override void Update()
        {
        }
        public override bool Active
        {
            get
            {
                return true;
            }
        }
    }
}
