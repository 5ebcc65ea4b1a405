/*
 * Defines the dark heart enemies: a base heart that paths toward the player after a heartbeat
 * animation, a lighter variant, and boss hearts that form a chain whose members are exposed one at
 * a time by a boss manager. A normal heart is always alive; once its health ratio falls to 0.85 or
 * below, its health is restored and it jumps to a free tile away from the player.
 * ResetMoveDirection starts a turn and restarts the beat, ConstantUpdate advances the beat phase
 * on each call, and Update lets the base movement run only after the beat ends, with up to two
 * moves per turn. Boss hearts skip the teleport and die normally only while the manager marks them
 * vulnerable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO;

namespace DarkHeartDungeon
{
    public class DarkHeart : Enemy
    {

        /// <summary>
        /// Moves completed since the last ResetMoveDirection; Update ends the turn when this
        /// reaches maxTurns.
        /// </summary>
        protected int turnsCount;
        protected const int maxTurns = 2;
        /// <summary>
        /// Beat phase in radians: it grows by 0.11 per ConstantUpdate call while the beat is
        /// pending and returns to 0 after passing 1.5π (about 4.71), which takes 43 calls.
        /// </summary>
        protected double heartbeat;
        /// <summary>
        /// Starts true, so the heart can act before its first reset; afterwards it is false until a
        /// full beat has played.
        /// </summary>
        protected bool heartHasBeat = true;

        /// <summary>
        /// When true, a move that sets AttackTarget ends the turn even if a second move remains.
        /// </summary>
        protected virtual bool StopOnAttack
        {
            get
            {
                return true;
            }
        }

        public override int MaximumHealth { get { return 1; } }

        /// <summary>
        /// Damage never kills this heart; ConstantUpdate restores and relocates it instead, and
        /// DarkHeartBoss replaces this rule.
        /// </summary>
        public override bool Alive { get { return true; } }

        public virtual int DarkeningAmount { get { return 310; } }

        public override bool ShowHealthBar { get { return false; } }

        public DarkHeart(Point start)
            : base(start)
        {
            MovementSpeed = 0.2f;
        }

        /// <summary>
        /// The list file holds one profile name per CRLF-separated line with blanks dropped; the
        /// chosen profile's first line becomes the name, the second the description, and a third
        /// line, if present, is appended after a newline.
        /// </summary>
        public override void NameMe()
        {
            String[] profiles = new String[0];

            using (StreamReader sr = new StreamReader(TitleContainer.OpenStream("Profiles/Hearts/ProfileList.txt")))
            {
                profiles = sr.ReadToEnd().Split(new String[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            }

            int index = Entity.random.Next(profiles.Length);
            using (StreamReader sr = new StreamReader(TitleContainer.OpenStream("Profiles/Hearts/" + profiles[index] + ".txt")))
            {
                name = sr.ReadLine();
                description = sr.ReadLine();
                if (!sr.EndOfStream)
                {
                    description += "\n" + sr.ReadLine();
                }
            }
        }

        public override void LoadContent(ContentManager content)
        {
            BaseSpriteTexture = content.Load<Texture2D>("Entities/DarkHeart");
        }

        public override void Attacked()
        {
            AudioManager.HeartDeath();
            base.Attacked();
        }

        /// <summary>
        /// Takes one PathFind step toward the player with a limit of 30; any result other than the
        /// four directions makes the heart skip.
        /// </summary>
        public override void ProcessDecision(Player player, List<Enemy> enemies, int[,] tiles)
        {
            moveDirection = PathFind(player, this, enemies, tiles, 30);
            if (moveDirection == MoveDirection.Up)
            {
                MoveUp();
            }
            else if (moveDirection == MoveDirection.Down)
            {
                MoveDown();
            }
            else if (moveDirection == MoveDirection.Left)
            {
                MoveLeft();
            }
            else if (moveDirection == MoveDirection.Right)
            {
                MoveRight();
            }
            else
            {
                Skip();
            }
        }

        /// <summary>
        /// Clears only the per-move state and keeps turnsCount and heartHasBeat, so Update can
        /// start a second move in the same turn without replaying the beat.
        /// </summary>
        protected void SoftResetMoveDirection()
        {
            AttackTarget = null;
            moveDirection = MoveDirection.Undecided;
            MoveProgress = 0f;
        }

        /// <summary>
        /// A new turn restarts the move count and requires the beat to play again before the heart
        /// moves.
        /// </summary>
        public override void ResetMoveDirection()
        {
            base.ResetMoveDirection();
            turnsCount = 0;
            heartHasBeat = false;
        }

        public override void ConstantUpdate(Player player, List<Enemy> enemies, int[,] tiles, int[,] light, Point mousePosition)
        {
            // Restoring health and relocating here is what keeps a hit heart in play instead of
            // letting it die.
            if (PercentHealth <= 0.85f)
            {
                DisplayHealth = 40;
                Health = 1;
                //Teleport to a random spot
                List<Point> freeTiles = new List<Point>();
                for (int x = 0; x < 16; x++)
                {
                    for (int y = 0; y < 12; y++)
                    {
                        if (tiles[x, y] == 0)
                        {
                            freeTiles.Add(new Point(x, y));
                        }
                    }
                }
                // Walks backward so RemoveAt does not shift unvisited entries. Tiles closer than 5
                // tiles to the player's destination are dropped only while more than 4 candidates
                // remain, so with exactly 4 left the near tiles stay; tiles held by another
                // enemy's OldPosition are always dropped.
                for (int k = freeTiles.Count - 1; k >= 0; k--)
                {
                    if ((freeTiles[k].ToVector2() - player.NewPosition.ToVector2()).Length() < 5 && freeTiles.Count > 4)
                    {
                        freeTiles.RemoveAt(k);
                        continue;
                    }
                    for (int m = 0; m < enemies.Count; m++)
                    {
                        if (freeTiles[k] == enemies[m].OldPosition && enemies[m] != this)
                        {
                            freeTiles.RemoveAt(k);
                            break;
                        }
                    }
                }
                // Random.Next(0) returns 0, so an empty candidate list would make freeTiles[0]
                // throw.
                int index = Entity.random.Next(freeTiles.Count);
                NewPosition = freeTiles[index];
                OldPosition = freeTiles[index];
                moveDirection = MoveDirection.Still;
            }
            if (!heartHasBeat)
            {
                heartbeat += 0.11;
            }
            // 1.5π is past the second pulse of Heartbeat(), so the full double beat is visible
            // before movement resumes.
            if (heartbeat > 1.5f * Math.PI)
            {
                heartbeat = 0.0;
                heartHasBeat = true;
            }
            base.ConstantUpdate(player, enemies, tiles, light, mousePosition);
        }

        public override bool Update(Player player, List<Enemy> enemies, int[,] tiles)
        {
            bool toReturn = false;
            // While the beat is still playing, base.Update is not called and the turn cannot
            // finish.
            if (heartHasBeat)
            {
                toReturn = base.Update(player, enemies, tiles);
            }
            if (toReturn)
            {
                turnsCount++;
                // Example: the first completed move gives turnsCount 1 and no target, so the state
                // is soft-reset and false returned; the second completion gives 2 and returns
                // true.
                if (turnsCount >= maxTurns || (StopOnAttack && AttackTarget != null))
                {
                    return true;
                }
                SoftResetMoveDirection();
                return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Builds a double pulse from two clamped sin^5 curves, the first peaking at phase π/2
        /// (about 1.57) and the second at 1.8 + π/2 (about 3.37). At phase π/2 the first term is 1
        /// and the second sine is negative, so the result is 1; the sum is capped at 1 where the
        /// curves overlap. Phase 0 returns 0 directly.
        /// </summary>
        public double Heartbeat()
        {
            if (heartbeat == 0) { return 0; }
            return Math.Min(1.0, Math.Max(0.0, Math.Pow(Math.Sin(heartbeat), 5.0)) + Math.Max(0.0, Math.Pow(Math.Sin(heartbeat - 1.8), 5.0)));
        }

        public override void DrawFrame(SpriteBatch spriteBatch)
        {

        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // Draws the left 30x30 frame at alpha 45 as a faint constant base under the pulsing
            // layer.
            spriteBatch.Draw(SpriteTexture, Position, new Rectangle(0, 0, 30, 30), new Color(255, 255, 255, 45));
        }

        public override void DrawOver(SpriteBatch spriteBatch)
        {
            Entity.outlineEffect.Parameters["outlineAmount"].SetValue(outline);
            Entity.outlineEffect.Parameters["width"].SetValue(SpriteTexture.Width);
            Entity.outlineEffect.Parameters["height"].SetValue(SpriteTexture.Height);
            Entity.outlineEffect.Techniques[0].Passes[0].Apply();
            // The right frame's alpha follows the beat: with PercentHealth 1 and Heartbeat() 0.5
            // it is (int)(200 * 0.5) = 100.
            spriteBatch.Draw(SpriteTexture, Position, new Rectangle(30, 0, 30, 30), new Color(255, 255, 255, (int)(PercentHealth * (int)(200 * Heartbeat()))));
            // Resetting the outline amount and applying the "Off" pass keeps the outline effect
            // from carrying over into later draws.
            Entity.outlineEffect.Parameters["outlineAmount"].SetValue(0f);
            Entity.outlineEffect.Techniques[0].Passes["Off"].Apply();
        }
    }

    public class LightDarkHeart : DarkHeart
    {
        public LightDarkHeart(Point start)
            : base(start)
        {
        }

        /// <summary>
        /// A smaller DarkeningAmount than the base heart's 310; otherwise identical.
        /// </summary>
        public override int DarkeningAmount { get { return 210; } }
    }

    public abstract class DarkHeartBoss : DarkHeart
    {

        private Texture2D alternativeTexture;
        private bool vulnerable;

        public DarkHeartBoss(Point start)
            : base(start)
        {

        }

        public bool Vulnerable
        {
            get
            {
                return vulnerable;
            }
            set
            {
                vulnerable = value;
            }
        }

        /// <summary>
        /// Immortal until the manager sets Vulnerable, then dead once Health reaches 0.
        /// </summary>
        public override bool Alive
        {
            get
            {
                if (!vulnerable)
                {
                    return true;
                }
                else
                {
                    return Health > 0;
                }
            }
        }

        public override bool DoesCollision { get { return false; } }

        public override int DarkeningAmount { get { return 170; } }

        public override void LoadContent(ContentManager content)
        {
            base.LoadContent(content);
            alternativeTexture = content.Load<Texture2D>("Entities/RedHeart");
        }

        /// <summary>
        /// Vulnerable hearts draw with the red heart texture, so the exposed link of the chain is
        /// visible.
        /// </summary>
        public override Texture2D SpriteTexture
        {
            get
            {
                if (vulnerable)
                {
                    return alternativeTexture;
                }
                else
                {
                    return base.SpriteTexture;
                }
            }
        }

        /// <summary>
        /// Does not call the base ConstantUpdate, so boss hearts never teleport and handle tooltip,
        /// health bar and beat themselves.
        /// </summary>
        public override void ConstantUpdate(Player player, List<Enemy> enemies, int[,] tiles, int[,] light, Point mousePosition)
        {
            Rectangle tooltipRect = new Rectangle((int)(Position.X) * 2, (int)(Position.Y) * 2, Entity.tileSize * 2, Entity.tileSize * 2);
            if (tooltipRect.Contains(mousePosition))
            {
                // Each tile covers 2R+1 light cells per axis (R = RayCastLevel), and this samples
                // the centre one: with R = 1, tile x = 4 reads cell 4 * 3 + 1 = 13.
                if (light[OldPosition.X * (2 * SettingsData.RayCastLevel + 1) + SettingsData.RayCastLevel, OldPosition.Y * (2 * SettingsData.RayCastLevel + 1) + SettingsData.RayCastLevel] > 0)
                {
                    // Hovering a lit heart raises the outline by 1/8 per call up to 0.875;
                    // hovering in darkness lowers it by 1/16 and not hovering by 1/4, clamped at 0
                    // below.
                    if (outline < 1.0f - (float)Math.Pow(0.5f, 3.0f))
                    {
                        outline += (float)Math.Pow(0.5f, 3.0f);
                    }
                }
                else
                {
                    if (outline > 0.0f)
                    {
                        outline -= (float)Math.Pow(0.5f, 4.0f);
                    }
                }
            }
            else
            {
                if (outline > 0.0f)
                {
                    outline -= (float)Math.Pow(0.5f, 2.0f);
                }
            }
            if (outline < 0.0f)
            {
                outline = 0.0f;
            }
            // From 0, the outline passes 0.5 after five lit-hover calls (0.625), so the tooltip
            // appears with a short delay; health shows as "?" because ShowHealthBar is false.
            if (outline > 0.5f)
            {
                Tooltip.Render(new Point((int)(Position.X * 2f + 30.0f), (int)(Position.Y * 2f + 30.0f)), name + "\n" + (ShowHealthBar ? Health.ToString() : "?") + " HP\n" + description);
            }
            if (vulnerable)
            {
                // Moves the bar one unit per call toward 40 * Health / MaximumHealth, using
                // integer division.
                if (DisplayHealth < 40 * Health / MaximumHealth)
                {
                    DisplayHealth++;
                }
                else if (DisplayHealth > 40 * Health / MaximumHealth)
                {
                    DisplayHealth--;
                }
            }
            if (!heartHasBeat)
            {
                heartbeat += 0.11;
            }
            if (heartbeat > 1.5f * Math.PI)
            {
                heartbeat = 0.0;
                heartHasBeat = true;
            }
        }

        public override void DrawOver(SpriteBatch spriteBatch)
        {
            Entity.outlineEffect.Parameters["outlineAmount"].SetValue(outline);
            Entity.outlineEffect.Parameters["width"].SetValue(SpriteTexture.Width);
            Entity.outlineEffect.Parameters["height"].SetValue(SpriteTexture.Height);
            Entity.outlineEffect.Techniques[0].Passes[0].Apply();
            spriteBatch.Draw(SpriteTexture, Position, new Rectangle(30, 0, 30, 30), new Color(255, 255, 255, (int)(PercentHealth * (int)(200 * Heartbeat()))));
            Entity.outlineEffect.Parameters["outlineAmount"].SetValue(0f);
            Entity.outlineEffect.Techniques[0].Passes["Off"].Apply();
        }
    }

    /// <summary>
    /// Adds nothing to DarkHeartBoss; with no boss heart ahead of it in the list it leads through
    /// DarkHeart's pathfinding.
    /// </summary>
    public class DarkHeartBossLeader : DarkHeartBoss
    {
        public DarkHeartBossLeader(Point start)
            : base(start)
        {

        }
    }

    /// <summary>
    /// Keeps the chain: steps into the tile that the heart boss ahead of it in the enemy list is
    /// leaving. With none ahead, it leads as a dark heart does.
    /// </summary>
    public class DarkHeartBossFollower : DarkHeartBoss
    {
        public DarkHeartBossFollower(Point start)
            : base(start)
        {

        }

        public override void ProcessDecision(Player player, List<Enemy> enemies, int[,] tiles)
        {
            DarkHeartBoss ahead = null;
            // Searches backward for the nearest DarkHeartBoss earlier in the list, skipping other
            // enemy types.
            for (int i = enemies.IndexOf(this) - 1; i >= 0 && ahead == null; i--)
            {
                ahead = enemies[i] as DarkHeartBoss;
            }
            if (ahead == null)
            {
                base.ProcessDecision(player, enemies, tiles);
                return;
            }
            // Until the one ahead has chosen its step, this one waits for the next frame.
            if (ahead.moveDirection == MoveDirection.Undecided && ahead.Alive)
            {
                return;
            }
            // The one ahead has decided, so its OldPosition is the tile it leaves; if it stays,
            // so does this one.
            Point step = ahead.OldPosition - OldPosition;
            // Vertical moves win ties: a step of (1, -2) or (-1, 1) moves up or down, while (2, 1)
            // moves right.
            if (ahead.NewPosition == ahead.OldPosition || step == Point.Zero)
            {
                Skip();
            }
            else if (Math.Abs(step.Y) >= Math.Abs(step.X))
            {
                if (step.Y < 0) MoveUp(); else MoveDown();
            }
            else
            {
                if (step.X < 0) MoveLeft(); else MoveRight();
            }
        }
    }

    public class DarkHeartBossManager : BossManager
    {
        /// <summary>
        /// Order sets the sequence of exposure; index 0 is the heart that can currently be killed.
        /// </summary>
        public List<DarkHeartBoss> bossHearts;

        public DarkHeartBossManager()
        {
            bossHearts = new List<DarkHeartBoss>();
        }

        /// <summary>
        /// Only the first heart in the list is vulnerable; when it dies it is removed and the next
        /// call makes the following heart vulnerable with full health.
        /// </summary>
        public override void Update()
        {
            if (bossHearts.Count > 0)
            {
                if (bossHearts[0].Vulnerable)
                {
                    if (!bossHearts[0].Alive)
                    {
                        bossHearts.RemoveAt(0);
                    }
                }
                else
                {
                    bossHearts[0].Vulnerable = true;
                    // MaximumHealth is inherited from DarkHeart as 1, so the newly exposed heart
                    // has one point of health.
                    bossHearts[0].Health = bossHearts[0].MaximumHealth;
                }
            }
        }

        public override bool Active
        {
            get
            {
                // The boss fight counts as active until every heart in the list has been removed.
                return bossHearts.Count > 0;
            }
        }
    }
}
