/*
 * Defines ordinary skeleton enemies and a skeleton boss fight built around totems. Ordinary
 * skeletons always report Alive as true; at zero health they only flag themselves as collapsed,
 * stop colliding and attacking, and get up again once the player is more than 2.5 tiles away. A
 * static pass over the enemy list records how far the player is from the nearest living skeleton,
 * and every skeleton reads that one shared value through DistanceToPlayer. Each totem spawns
 * tinted BossSkeletons beside itself while the player is close, drains health from any that stray
 * more than four tiles away, and marks them ownerDead once it dies. The boss manager colours the
 * totems on its first Update and stays active while any totem is still alive.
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
    /// <summary>
    /// Has two states: up, and collapsed with skeletonDead set. A collapsed skeleton stays in play,
    /// so the same instance can respawn without being recreated.
    /// </summary>
    public class Skeleton : Enemy
    {
        /// <summary>
        /// Overlay drawn over the body only for two particular profile names, each with its own
        /// tint.
        /// </summary>
        Texture2D bow;
        /// <summary>
        /// Set by ConstantUpdate once Health is zero or below and cleared by Respawn. It decides
        /// collision, attacking and which branch ProcessDecision takes.
        /// </summary>
        bool skeletonDead;
/// <summary>
/// Static, so one value is shared by every skeleton. It stays 1 until CalculateDistanceForSkeletons
/// first runs.
/// </summary>
static float distanceToPlayer = 1;

        public Skeleton(Point start)
            : base(start)
        {
        }

        public override void NameMe()
        {
            string[] lines = new string[0];

            // The list file names one profile per line, and each profile has its own file in the
            // same folder.
            using (StreamReader reader = new StreamReader(TitleContainer.OpenStream("Profiles/Skeletons/ProfileList.txt")))
            {
                // Only "\r\n" separates entries, so a file with bare "\n" line ends comes out as
                // one long entry. Blank lines are dropped. If the file is empty the array is
                // empty, random.Next(0) returns 0, and indexing lines then throws.
                lines = reader.ReadToEnd().Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            }

            int indexOfPersonality = random.Next(lines.Length);

            using (StreamReader linereader = new StreamReader(TitleContainer.OpenStream("Profiles/Skeletons/" + lines[indexOfPersonality] + ".txt")))
            {
                // The profile's first line is the name and its second is the description. A third
                // line, if there is one, is added on a new line, and any later lines are ignored.
                name = linereader.ReadLine();
                description = linereader.ReadLine();
                if (!linereader.EndOfStream)
                {
                    description = description + "\n" + linereader.ReadLine();
                }
            }
        }

        public override bool CanOpenDoors
        {
            get { return true; }
        }

        public override int MaximumHealth
        {
            get
            {
                // A single hit is enough to take a skeleton from full health down to collapsed.
                return 1;
            }
        }

        public override bool Alive
        {
            get
            {
                // Always true, so the skeleton is never reported as gone. Collapse is tracked by
                // skeletonDead instead.
                return true;
            }
        }

        public override bool Collidable
        {
            get
            {
                return !skeletonDead;
            }
        }

        public override bool CanAttack
        {
            get
            {
                return !skeletonDead;
            }
        }

        public override bool Footsteps
        {
            get
            {
                return true;
            }
        }

        public override float DistanceToPlayer
        {
            get
            {
                // Clamps the shared value to at least 1. A skeleton on an adjacent tile gives 1,
                // and one on the player's own tile gives 0, which is raised to 1.
                return Math.Max(distanceToPlayer, 1);
            }
        }

        /// <summary>
        /// Restores full health (1) and clears the collapsed flag, so Collidable and CanAttack turn
        /// true again.
        /// </summary>
        void Respawn()
        {
            Health = MaximumHealth;
            skeletonDead = false;
        }

        public override void Attacked()
        {
            // The death sound plays on every hit before the base class handles the damage.
            AudioManager.SkeletonDeath();
            base.Attacked();
        }

        public override void LoadContent(ContentManager content)
        {
            BaseSpriteTexture = content.Load<Texture2D>("Entities/Skeleton");
            bow = content.Load<Texture2D>("Entities/SkeletonBow");
            // The 30x30 render target matches the sprite cell size that DrawFrame draws into.
            frame = new RenderTarget2D(graphicsDevice, 30, 30);
        }

        /// <summary>
        /// Call this each turn before skeletons read DistanceToPlayer, otherwise they see the value
        /// from an earlier call.
        /// </summary>
        public static void CalculateDistanceForSkeletons(Player player, List<Enemy> enemies)
        {
            distanceToPlayer = 144;
            for (int loop = 0; loop < enemies.Count; loop++)
            {
                // Subclasses such as BossSkeleton count too. Collapsed skeletons (Health 0 or
                // below) are skipped. Distances are measured between the two OldPosition tiles.
                if (enemies[loop] is Skeleton && enemies[loop].Health > 0)
                {
                    float enemyDist = ((enemies[loop].OldPosition - player.OldPosition).ToVector2()).LengthSquared();
                    if (enemyDist < distanceToPlayer)
                    {
                        distanceToPlayer = enemyDist;
                    }
                }
            }
            // The loop keeps the smallest squared distance capped at 144, then takes its root, so
            // a skeleton 4 tiles away gives 4 and with no living skeleton within 12 tiles the
            // result is 12.
            distanceToPlayer = (float)(Math.Sqrt(distanceToPlayer));
        }

        public override void ConstantUpdate(Player player, List<Enemy> enemies, int[,] tiles, int[,] light, Point mousePosition)
        {
            // Health is checked every update, so a hit that brings it to 0 makes the skeleton
            // collapse before its next decision.
            if (Health <= 0)
            {
                skeletonDead = true;
            }

            base.ConstantUpdate(player, enemies, tiles, light, mousePosition);
        }

        public override void ProcessDecision(Player player, List<Enemy> enemies, int[,] tiles)
        {
            // While collapsed the skeleton skips its turns. It gets up only when the player is
            // more than 2.5 tiles away, so standing next to it keeps it down; a gap of (2,2),
            // about 2.83, is enough for it to get up.
            if (skeletonDead)
            {
                Skip();
                Vector2 enemyDist = (OldPosition - player.OldPosition).ToVector2();
                if (enemyDist.Length() > 2.5f)
                {
                    Respawn();
                }
            }
            else
            {
                // The result is stored in the field because DrawFrame uses it to choose between
                // walking and standing frames. Any result other than the four directions skips the
                // turn.
                moveDirection = PathFind(player, this, enemies, tiles, 10);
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
        }

        public override void DrawFrame(SpriteBatch spriteBatch)
        {
            DrawFrameBegin(spriteBatch);

            // Collapse animation, taken from the second 30-pixel column. The row is (39 -
            // DisplayHealth) / 4 truncated: DisplayHealth 39 gives row 0, 20 gives row 4 (y =
            // 120), and 0 gives row 9 (y = 270).
            if (DisplayHealth < 40)
            {
                // Only Left and Right are handled. Any other look direction leaves the frame empty
                // between DrawFrameBegin and DrawFrameEnd.
                if (lookDirection == MoveDirection.Left)
                {
                    spriteBatch.Draw(SpriteTexture, Vector2.Zero, new Rectangle(30, 30 * (int)((39 - DisplayHealth) / 4f), 30, 30), Color.White);
                    // Bow overlay for one particular profile name, drawn from the same cell of the
                    // bow sheet and tinted red.
                    if (name == "Kelly")
                    {
                        spriteBatch.Draw(bow, Vector2.Zero, new Rectangle(30, 30 * (int)((39 - DisplayHealth) / 4f), 30, 30), new Color(255, 10, 10));
                    }
                    else if (name == "Sarah")
                    {
                        spriteBatch.Draw(bow, Vector2.Zero, new Rectangle(30, 30 * (int)((39 - DisplayHealth) / 4f), 30, 30), new Color(10, 255, 10));
                    }
                }
                else if (lookDirection == MoveDirection.Right)
                {
                    // Facing right draws the same cell mirrored with FlipHorizontally, so the
                    // sheet only needs left-facing art.
                    spriteBatch.Draw(SpriteTexture, new Vector2(0, 0), new Rectangle(30, 30 * (int)((39 - DisplayHealth) / 4f), 30, 30), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.FlipHorizontally, 0f);
                    if (name == "Kelly")
                    {
                        spriteBatch.Draw(bow, new Vector2(0, 0), new Rectangle(30, 30 * (int)((39 - DisplayHealth) / 4f), 30, 30), new Color(255, 10, 10), 0f, Vector2.Zero, 1f, SpriteEffects.FlipHorizontally, 0f);
                    }
                    else if (name == "Sarah")
                    {
                        spriteBatch.Draw(bow, new Vector2(0, 0), new Rectangle(30, 30 * (int)((39 - DisplayHealth) / 4f), 30, 30), new Color(10, 255, 10), 0f, Vector2.Zero, 1f, SpriteEffects.FlipHorizontally, 0f);
                    }
                }
            }
            else if (moveDirection != MoveDirection.Still)
            {
                // Walking animation, taken from the first column. The row is the tenths digit of
                // MoveProgress: 0.35 becomes 3.5, truncates to 3 and gives y = 90.
                if (lookDirection == MoveDirection.Left)
                {
                    spriteBatch.Draw(SpriteTexture, Vector2.Zero, new Rectangle(0, 30 * ((int)(MoveProgress * 10) % 10), 30, 30), Color.White);
                    if (name == "Kelly")
                    {
                        spriteBatch.Draw(bow, Vector2.Zero, new Rectangle(0, 30 * ((int)(MoveProgress * 10) % 10), 30, 30), new Color(255, 10, 10));
                    }
                    else if (name == "Sarah")
                    {
                        spriteBatch.Draw(bow, Vector2.Zero, new Rectangle(0, 30 * ((int)(MoveProgress * 10) % 10), 30, 30), new Color(10, 255, 10));
                    }
                }
                else if (lookDirection == MoveDirection.Right)
                {
                    spriteBatch.Draw(SpriteTexture, new Vector2(0, 0), new Rectangle(0, 30 * ((int)(MoveProgress * 10) % 10), 30, 30), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.FlipHorizontally, 0f);
                    if (name == "Kelly")
                    {
                        spriteBatch.Draw(bow, new Vector2(0, 0), new Rectangle(0, 30 * ((int)(MoveProgress * 10) % 10), 30, 30), new Color(255, 10, 10), 0f, Vector2.Zero, 1f, SpriteEffects.FlipHorizontally, 0f);
                    }
                    else if (name == "Sarah")
                    {
                        spriteBatch.Draw(bow, new Vector2(0, 0), new Rectangle(0, 30 * ((int)(MoveProgress * 10) % 10), 30, 30), new Color(10, 255, 10), 0f, Vector2.Zero, 1f, SpriteEffects.FlipHorizontally, 0f);
                    }
                }

            }
            else
            {
                // Standing still always uses the top-left cell.
                if (lookDirection == MoveDirection.Left)
                {
                    spriteBatch.Draw(SpriteTexture, Vector2.Zero, new Rectangle(0, 0, 30, 30), Color.White);
                    if (name == "Kelly")
                    {
                        spriteBatch.Draw(bow, Vector2.Zero, new Rectangle(0, 0, 30, 30), new Color(255, 10, 10));
                    }
                    else if (name == "Sarah")
                    {
                        spriteBatch.Draw(bow, Vector2.Zero, new Rectangle(0, 0, 30, 30), new Color(10, 255, 10));
                    }
                }
                else if (lookDirection == MoveDirection.Right)
                {
                    spriteBatch.Draw(SpriteTexture, new Vector2(0, 0), new Rectangle(0, 0, 30, 30), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.FlipHorizontally, 0f);
                    if (name == "Kelly")
                    {
                        spriteBatch.Draw(bow, new Vector2(0, 0), new Rectangle(0, 0, 30, 30), new Color(255, 10, 10), 0f, Vector2.Zero, 1f, SpriteEffects.FlipHorizontally, 0f);
                    }
                    else if (name == "Sarah")
                    {
                        spriteBatch.Draw(bow, new Vector2(0, 0), new Rectangle(0, 0, 30, 30), new Color(10, 255, 10), 0f, Vector2.Zero, 1f, SpriteEffects.FlipHorizontally, 0f);
                    }
                }
            }

            DrawFrameEnd(spriteBatch);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // When the health bar is not shown, the frame is drawn with the shell effect's first
            // pass set to the current shellAnimation. The "Off" pass is applied afterwards, so the
            // next draws are not affected by the shell setting.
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
    }

    /// <summary>
    /// A skeleton that belongs to a totem and is tinted with that totem's colour. It stays Alive
    /// only until its owner dies.
    /// </summary>
    public class BossSkeleton : Skeleton
    {
        BossSkeletonTotem parent;
        /// <summary>
        /// Set by the owning totem's Alive getter once the totem dies. It is the only thing that
        /// makes this skeleton's Alive false.
        /// </summary>
        public bool ownerDead;

        public BossSkeleton(Point start, BossSkeletonTotem p)
            : base(start)
        {
            parent = p;
        }

        /// <summary>
        /// Used in place of LoadContent, because these skeletons are created mid-game by the totem,
        /// which hands over a texture it already loaded. It also creates the frame target that
        /// drawing needs.
        /// </summary>
        public void PassTexture(Texture2D texture)
        {
            BaseSpriteTexture = texture;
            frame = new RenderTarget2D(graphicsDevice, 30, 30);
        }

        public override bool Alive
        {
            get
            {
                return (!ownerDead);
            }
        }

        /// <summary>
        /// Makes the normal skeleton decision first and then cancels the move if it would end more
        /// than 4 tiles from the totem. For example, with the totem at (10,10), a move to (13,13)
        /// is about 4.24 away and is held back.
        /// </summary>
        public override void ProcessDecision(Player player, List<Enemy> enemies, int[,] tiles)
        {
            base.ProcessDecision(player, enemies, tiles);

            if ((NewPosition.ToVector2() - parent.OldPosition.ToVector2()).Length() > 4)
            {
                StayStill();
            }
        }

        /// <summary>
        /// Same cell choice as Skeleton.DrawFrame, but tinted with the parent's BossColor and
        /// without the bow overlay.
        /// </summary>
        public override void DrawFrame(SpriteBatch spriteBatch)
        {
            DrawFrameBegin(spriteBatch);

            if (DisplayHealth < 40)
            {
                if (lookDirection == MoveDirection.Left)
                {
                    spriteBatch.Draw(SpriteTexture, Vector2.Zero, new Rectangle(30, 30 * (int)((39 - DisplayHealth) / 4f), 30, 30), parent.BossColor);
                }
                else if (lookDirection == MoveDirection.Right)
                {
                    spriteBatch.Draw(SpriteTexture, new Vector2(0, 0), new Rectangle(30, 30 * (int)((39 - DisplayHealth) / 4f), 30, 30), parent.BossColor, 0f, Vector2.Zero, 1f, SpriteEffects.FlipHorizontally, 0f);
                }
            }
            else if (moveDirection != MoveDirection.Still)
            {
                if (lookDirection == MoveDirection.Left)
                {
                    spriteBatch.Draw(SpriteTexture, Vector2.Zero, new Rectangle(0, 30 * ((int)(MoveProgress * 10) % 10), 30, 30), parent.BossColor);
                }
                else if (lookDirection == MoveDirection.Right)
                {
                    spriteBatch.Draw(SpriteTexture, new Vector2(0, 0), new Rectangle(0, 30 * ((int)(MoveProgress * 10) % 10), 30, 30), parent.BossColor, 0f, Vector2.Zero, 1f, SpriteEffects.FlipHorizontally, 0f);
                }
            }
            else
            {
                if (lookDirection == MoveDirection.Left)
                {
                    spriteBatch.Draw(SpriteTexture, Vector2.Zero, new Rectangle(0, 0, 30, 30), parent.BossColor);
                }
                else if (lookDirection == MoveDirection.Right)
                {
                    spriteBatch.Draw(SpriteTexture, new Vector2(0, 0), new Rectangle(0, 0, 30, 30), parent.BossColor, 0f, Vector2.Zero, 1f, SpriteEffects.FlipHorizontally, 0f);
                }
            }

            DrawFrameEnd(spriteBatch);
        }
    }

    /// <summary>
    /// A boss piece that never moves. It spawns up to three BossSkeletons around itself and takes
    /// four hits to destroy.
    /// </summary>
    public class BossSkeletonTotem : Enemy
    {
        /// <summary>
        /// The skeletons this totem spawned. They are also added to the shared enemies list, so
        /// removing one here does not remove it from that list.
        /// </summary>
        List<BossSkeleton> spawnedBossSkeletons;
        Texture2D passAlongTexture;
        /// <summary>
        /// Cooldown counter: set to 2 on each spawn and lowered by one in each ResetMoveDirection.
        /// No spawn happens until it is back to 0.
        /// </summary>
        int justSpawned;

        public override void Attacked()
        {
            AudioManager.SkeletonDeath();
            base.Attacked();
        }

        public Color BossColor
        {
            get;
            set;
        }

        public BossSkeletonTotem(Point start)
            : base(start)
        {
            spawnedBossSkeletons = new List<BossSkeleton>();
        }

        public override void NameMe()
        {
            name = "Totem";
            description = "Back when he had his body, his name was George.";
        }

        public override int MaximumHealth
        {
            get
            {
                return 4;
            }
        }

        /// <summary>
        /// Reading this property has a side effect: once the base class reports the totem dead,
        /// every skeleton it spawned is marked ownerDead. The manager's Update reads it each frame,
        /// which passes the totem's death on to its skeletons.
        /// </summary>
        public override bool Alive
        {
            get
            {
                bool totemStatus = base.Alive;

                if (!totemStatus)
                {
                    for (int loop = 0; loop < spawnedBossSkeletons.Count; loop++)
                    {
                        spawnedBossSkeletons[loop].ownerDead = true;
                    }
                }

                return totemStatus;
            }
        }

        public override void LoadContent(ContentManager content)
        {
            BaseSpriteTexture = content.Load<Texture2D>("Entities/SkeletonTotem");
            // The plain skeleton texture is loaded here so it can be handed to each spawned
            // skeleton through PassTexture.
            passAlongTexture = content.Load<Texture2D>("Entities/Skeleton");
            frame = new RenderTarget2D(graphicsDevice, 30, 30);
        }

        public override void ProcessDecision(Player player, List<Enemy> enemies, int[,] tiles)
        {
            // The loop runs backwards so RemoveAt does not skip the next entry.
            for (int loop = spawnedBossSkeletons.Count - 1; loop >= 0; loop--)
            {
                // A skeleton more than 4 tiles away loses one health per totem turn. At 0 its own
                // ConstantUpdate collapses it, and it can later respawn like any skeleton.
                if ((OldPosition.ToVector2() - spawnedBossSkeletons[loop].OldPosition.ToVector2()).Length() > 4)
                {
                    spawnedBossSkeletons[loop].Health--;
                }

                // Only skeletons flagged ownerDead fail this check, so while the totem is alive
                // the list normally keeps its members.
                if (!spawnedBossSkeletons[loop].Alive)
                {
                    spawnedBossSkeletons.RemoveAt(loop);
                }
            }

            if (justSpawned == 0 && spawnedBossSkeletons.Count < 3)
            {
                // The player must be strictly less than 5 tiles away, measured as a straight-line
                // distance between the two OldPosition tiles.
                if ((OldPosition.ToVector2() - player.OldPosition.ToVector2()).Length() < 5)
                {
                    Point pLeft = new Point(OldPosition.X - 1, OldPosition.Y);
                    Point pRight = new Point(OldPosition.X + 1, OldPosition.Y);
                    Point pUp = new Point(OldPosition.X, OldPosition.Y - 1);
                    Point pDown = new Point(OldPosition.X, OldPosition.Y + 1);

                    // One of the four neighbouring tiles is picked at random. If it is the
                    // player's tile, nothing spawns and the cooldown is not set, so another try is
                    // made next turn.
                    int rand = random.Next(4);

                    if (rand == 0 && player.OldPosition != pLeft)
                    {
                        BossSkeleton s = new BossSkeleton(pLeft, this);
                        s.PassTexture(passAlongTexture);
                        spawnedBossSkeletons.Add(s);
                        // The new skeleton goes into the shared enemies list as well as this
                        // totem's list, so the game updates and draws it like any other enemy.
                        enemies.Add(s);
                        justSpawned = 2;
                    }
                    else if (rand == 1 && player.OldPosition != pRight)
                    {
                        BossSkeleton s = new BossSkeleton(pRight, this);
                        s.PassTexture(passAlongTexture);
                        spawnedBossSkeletons.Add(s);
                        enemies.Add(s);
                        justSpawned = 2;
                    }
                    else if (rand == 2 && player.OldPosition != pUp)
                    {
                        BossSkeleton s = new BossSkeleton(pUp, this);
                        s.PassTexture(passAlongTexture);
                        spawnedBossSkeletons.Add(s);
                        enemies.Add(s);
                        justSpawned = 2;
                    }
                    else if (rand == 3 && player.OldPosition != pDown)
                    {
                        BossSkeleton s = new BossSkeleton(pDown, this);
                        s.PassTexture(passAlongTexture);
                        spawnedBossSkeletons.Add(s);
                        enemies.Add(s);
                        justSpawned = 2;
                    }
                }
            }

            // The totem always skips its own move.
            Skip();
        }

        /// <summary>
        /// The base reset runs first, then the spawn cooldown counts down by one, stopping at zero.
        /// </summary>
        public override void ResetMoveDirection()
        {
            base.ResetMoveDirection();
            if (justSpawned > 0)
            {
                justSpawned--;
            }
        }

        public override void DrawFrame(SpriteBatch spriteBatch)
        {
            DrawFrameBegin(spriteBatch);

            // Each lost hit point moves one cell to the right: Health 4 draws x = 0, and Health 1
            // draws x = 90.
            spriteBatch.Draw(SpriteTexture, Vector2.Zero, new Rectangle(30 * (MaximumHealth - Health), 0, 30, 30), BossColor);

            DrawFrameEnd(spriteBatch);
        }
    }

    /// <summary>
    /// Tracks the totems of a skeleton boss fight, colours them, and reports the fight as active
    /// until every totem is gone.
    /// </summary>
    public class SkeletonBossManager : BossManager
    {
        public List<BossSkeleton> bossSkeletons;
        public List<BossSkeletonTotem> bossSkeletonTotems;
        /// <summary>
        /// Makes the colour assignment happen only once. It is set even when the list is empty, so
        /// only totems present at the first Update get a colour.
        /// </summary>
        bool colorsAssigned;

        public SkeletonBossManager()
        {
            bossSkeletons = new List<BossSkeleton>();
            bossSkeletonTotems = new List<BossSkeletonTotem>();
        }

        public override void Update()
        {
            // Up to seven totems get distinct tints by list index. Any totem beyond the seventh
            // keeps whatever BossColor it already has.
            if (!colorsAssigned)
            {
                if (bossSkeletonTotems.Count > 0)
                {
                    bossSkeletonTotems[0].BossColor = new Color(255,220,220);
                }
                if (bossSkeletonTotems.Count > 1)
                {
                    bossSkeletonTotems[1].BossColor = new Color(220, 255, 220);
                }
                if (bossSkeletonTotems.Count > 2)
                {
                    bossSkeletonTotems[2].BossColor = new Color(220, 220, 255);
                }
                if (bossSkeletonTotems.Count > 3)
                {
                    bossSkeletonTotems[3].BossColor = new Color(255, 255, 220);
                }
                if (bossSkeletonTotems.Count > 4)
                {
                    bossSkeletonTotems[4].BossColor = new Color(255, 220, 255);
                }
                if (bossSkeletonTotems.Count > 5)
                {
                    bossSkeletonTotems[5].BossColor = new Color(220, 255, 255);
                }
                if (bossSkeletonTotems.Count > 6)
                {
                    bossSkeletonTotems[6].BossColor = new Color(255, 255, 255);
                }

                colorsAssigned = true;
            }

            // The loop runs backwards so removals do not skip entries. Reading Alive here also
            // marks a dead totem's skeletons ownerDead before the totem is dropped from the list.
            for (int loop = bossSkeletonTotems.Count - 1; loop >= 0; loop--)
            {
                if (!bossSkeletonTotems[loop].Alive)
                {
                    bossSkeletonTotems.RemoveAt(loop);
                }
            }
        }

        /// <summary>
        /// True while at least one totem remains in the list, which is pruned in Update.
        /// </summary>
        public override bool Active
        {
            get
            {
                return (bossSkeletonTotems.Count > 0);
            }
        }
    }
}
