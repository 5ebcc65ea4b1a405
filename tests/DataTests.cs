/*
 * Checks the campaign data through the game's own classes: the fixed and procedural floor lists,
 * section and story meta data, every fixed floor's layout at each difficulty, a content-backed run
 * and draw of every floor, the title screen's selectors, and enemy profile names. Private fields
 * are read by reflection through Get. Each test starts and ends with CleanState, so saves and
 * trophies do not carry over between tests. BuildCampaign saves the chosen campaign before the
 * GameScreen that reads it is initialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Xunit;

namespace DarkHeartDungeon.Tests
{
    /// <summary>
    /// The data in Dungeons/ and Profiles/, read through the program's own classes.
    /// </summary>
    public class DataTests : IDisposable
    {
        /// <summary>
        /// Zero-based indices of the floors that must be story floors. MetaData.Stories lists the
        /// same floors one-based, as 1 and 41.
        /// </summary>
        private static readonly int[] StoryIndices = { 0, 40 };

        /// <summary>
        /// xUnit creates a new instance for each test and disposes it afterwards, so the
        /// constructor and Dispose wrap every test in CleanState.
        /// </summary>
        public DataTests()
        {
            CleanState();
        }

        public void Dispose()
        {
            CleanState();
        }

        /// <summary>
        /// No save, no trophies (the trophy setters only OR, so the fields are cleared directly),
        /// the first campaign's meta data.
        /// </summary>
        private static void CleanState()
        {
            // The save is deleted and then loaded, so SaveData's static values come from Load with
            // no save file present.
            SaveData.Delete();
            SaveData.Load();
            ProgressData.Delete();
            // Each name must match a private static field of ProgressData. A renamed field makes
            // GetField return null, and the SetValue call on it then throws.
            foreach (string field in new[] { "eyePoker", "arachnicide", "extermination", "skullCrusher", "exorcist", "heartBreaker" })
                typeof(ProgressData).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            MetaData.Load();
        }

        /// <summary>
        /// GetField with NonPublic does not return private fields declared on base classes, so the
        /// loop walks up the type hierarchy. The first match, nearest the runtime type, wins.
        /// </summary>
        private static T Get<T>(object o, string field)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.NonPublic | BindingFlags.Instance);
                if (f != null)
                    return (T)f.GetValue(o);
            }
            throw new MissingFieldException(field);
        }

        /// <summary>
        /// The campaign must be saved before Initialize, because the new screen builds its floor
        /// list from saved data.
        /// </summary>
        private static List<Floor> BuildCampaign(int campaign)
        {
            SaveData.Campaign = campaign;
            SaveData.Save();
            GameScreen screen = new GameScreen();
            screen.Initialize();
            return Get<List<Floor>>(screen, "floors");
        }

        [Fact]
        public void FixedCampaignHasStoriesBaseFloorsAndCredits()
        {
            List<Floor> floors = BuildCampaign(0);

            // Fifty playable indices, 0 to 49, plus the credits at index 50.
            Assert.Equal(51, floors.Count);
            for (int i = 0; i < 50; i++)
            {
                if (StoryIndices.Contains(i))
                    Assert.IsType<StoryFloor>(floors[i]);
                else
                    Assert.IsType<BasicFloor>(floors[i]);
            }
            Assert.IsType<CreditFloor>(floors[50]);
            Assert.Equal(new[] { "Eyes", "Spiders", "Bats", "Skeletons", "Wraiths", "Hearts" }, MetaData.FloorSections);
            Assert.Equal(new[] { 0, 9, 17, 24, 32, 40 }, MetaData.FloorSectionNumbers);
            Assert.Equal(new[] { 1, 41 }, MetaData.Stories);
            Assert.True(MetaData.Exists());
        }

        [Fact]
        public void ProceduralCampaignBuildsFiftyGeneratedFloors()
        {
            List<Floor> floors = BuildCampaign(1);

            Assert.True(MetaData.Procedural);
            Assert.Equal(new[] { "Beginning" }, MetaData.FloorSections);
            Assert.Equal(50, floors.Count);
            Assert.All(floors, f => Assert.IsType<ProceduralFloor>(f));
        }

        /// <summary>
        /// Every floor loads at every difficulty, the bosses stand where the trophies say, and the
        /// exit can be walked to: through floor, open and closed doors, and locked doors only
        /// where a boss fight hands out a key (and there the exit is behind one).
        /// </summary>
        [Fact]
        public void EveryFixedFloorLoadsAndItsExitCanBeReached()
        {
            List<Floor> floors = BuildCampaign(0);
            // Each boss sits on the index just before a section starts. With sections starting at
            // 9, 17, 24, 32 and 40, that gives 8, 16, 23, 31 and 39, and the last boss is on 49,
            // just before the credits.
            var bosses = new Dictionary<int, Type>
            {
                { 8, typeof(EyeBossManager) }, { 16, typeof(SpiderBossManager) }, { 23, typeof(BatBossManager) },
                { 31, typeof(SkeletonBossManager) }, { 39, typeof(WraithBossManager) }, { 49, typeof(DarkHeartBossManager) },
            };

            // Difficulties run from 0 to 3. Each floor is reloaded after the difficulty changes,
            // so its layout and boss are read for that setting.
            for (int difficulty = 0; difficulty < 4; difficulty++)
            {
                SaveData.Difficulty = difficulty;
                for (int i = 0; i < floors.Count; i++)
                {
                    floors[i].ReloadLevel();
                    if (floors[i] is StoryFloor)
                        continue;

                    // The tile grid is 16 by 12, indexed [x, y], and its outer ring must hold no
                    // zero tile.
                    int[,] tiles = Get<int[,]>(floors[i], "tiles");
                    Player player = Get<Player>(floors[i], "player");
                    BossManager boss = Get<BossManager>(floors[i], "bossManager");
                    Assert.True(bosses.ContainsKey(i) ? boss != null && boss.GetType() == bosses[i] : boss == null, "boss on floor index " + i);

                    for (int x = 0; x < 16; x++)
                        Assert.True(tiles[x, 0] != 0 && tiles[x, 11] != 0, "border of floor index " + i);
                    for (int y = 0; y < 12; y++)
                        Assert.True(tiles[0, y] != 0 && tiles[15, y] != 0, "border of floor index " + i);

                    // The bat and wraith boss fights count as giving no key, so their exits must
                    // be reachable without one. Any other active boss must lock the exit.
                    bool givesKey = boss != null && boss.Active && !(boss is BatBossManager) && !(boss is WraithBossManager);
                    Assert.True(ExitReachable(tiles, player.OldPosition, givesKey), "exit of floor index " + i);
                    if (givesKey)
                        Assert.False(ExitReachable(tiles, player.OldPosition, false), "locked exit of floor index " + i);
                }
            }
        }

        /// <summary>
        /// Breadth-first search over the four neighbours of each tile, starting from start. Tile 6
        /// is the goal. Tiles 0, 1, 2 and 6 can be entered, 7 only with a key, and everything else
        /// blocks. The start tile is accepted whatever its value, and seen keeps each tile from
        /// being queued twice.
        /// </summary>
        private static bool ExitReachable(int[,] tiles, Point start, bool withKey)
        {
            var seen = new HashSet<Point> { start };
            var queue = new Queue<Point>(seen);
            while (queue.Count > 0)
            {
                Point p = queue.Dequeue();
                if (tiles[p.X, p.Y] == 6)
                    return true;
                foreach (Point d in new[] { new Point(1, 0), new Point(-1, 0), new Point(0, 1), new Point(0, -1) })
                {
                    Point n = p + d;
                    // Neighbours outside the grid are skipped before indexing, so a gap in the
                    // border cannot index outside the array.
                    if (n.X < 0 || n.Y < 0 || n.X > 15 || n.Y > 11 || seen.Contains(n))
                        continue;
                    int t = tiles[n.X, n.Y];
                    if (t == 0 || t == 1 || t == 2 || t == 6 || (t == 7 && withKey))
                    {
                        seen.Add(n);
                        queue.Enqueue(n);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// With the game's content, every floor (its bosses, eggs and totems included) loads its
        /// textures, runs past the first enemy turn (turns wait for the light to grow) and draws.
        /// </summary>
        [Fact]
        public void EveryFixedFloorRunsAndDrawsWithContent()
        {
            // Shared entity, audio and tooltip content loads once, before any floor loads its own.
            var content = TestGame.ContentManager;
            var device = TestGame.Instance.GraphicsDevice;
            Entity.LoadSharedContent(content, device);
            AudioManager.LoadContent(content);
            Tooltip.LoadContent(content);
            var spriteBatch = new Microsoft.Xna.Framework.Graphics.SpriteBatch(device);

            foreach (Floor floor in BuildCampaign(0))
            {
                floor.ReloadLevel();
                floor.LoadContent(content);
                for (int frame = 0; frame < 30; frame++)
                    floor.Update();
                // Each floor draws into the screen render target at full fade (255). The target is
                // then reset to null, which restores the back buffer.
                device.SetRenderTarget(ScreenRenderTarget2D.Get());
                spriteBatch.Begin();
                floor.Draw(spriteBatch, 255);
                spriteBatch.End();
                device.SetRenderTarget(null);
            }
        }

        [Fact]
        public void TitleSetupWalksCampaignsDifficultiesSectionsAndSprites()
        {
            TitleScreen title = new TitleScreen();
            title.Initialize();

            // CleanState cleared every trophy, so the Dungeon campaign offers only its first
            // section and MaxSection is already true.
            Assert.True(title.MinCampaign());
            Assert.Equal("Dungeon", title.GetCampaign());
            Assert.Equal("Eyes", title.GetSection());
            Assert.True(title.MaxSection());
            title.NextCampaign();
            Assert.True(title.MaxCampaign());
            Assert.Equal("Endless", title.GetCampaign());
            Assert.Equal("Beginning", title.GetSection());
            title.PreviousCampaign();
            Assert.Equal("Dungeon", title.GetCampaign());

            while (!title.MinDifficulty()) title.LowerDifficulty();
            Assert.Equal("Easy", title.GetDifficulty());
            while (!title.MaxDifficulty()) title.RaiseDifficulty();
            Assert.Equal("Perfection", title.GetDifficulty());

            // One step each way must reach both ends of the sprite range.
            title.NextSprite();
            Assert.True(title.MaxSprite());
            title.PreviousSprite();
            Assert.True(title.MinSprite());

            // With every trophy the start selector walks all six sections.
            ProgressData.EyePoker = ProgressData.Arachnicide = ProgressData.Extermination = true;
            ProgressData.SkullCrusher = ProgressData.Exorcist = ProgressData.HeartBreaker = true;
            // With all six trophies set through the public setters, the section selector must walk
            // six sections. Dispose clears the trophies again.
            var sections = new List<string> { title.GetSection() };
            while (!title.MaxSection())
            {
                title.NextSection();
                sections.Add(title.GetSection());
            }
            Assert.Equal(new[] { "Eyes", "Spiders", "Bats", "Skeletons", "Wraiths", "Hearts" }, sections);

            // Play starts the run on the section's first floor: the story before the hearts.
            title.Play();
            // Play must write a save. A fresh GameScreen then resumes at floor index 40, the story
            // floor that opens the Hearts section.
            Assert.True(SaveData.Exists());
            GameScreen screen = new GameScreen();
            screen.Initialize();
            Assert.Equal(40, Get<int>(screen, "currentFloor"));
            Assert.IsType<StoryFloor>(Get<List<Floor>>(screen, "floors")[40]);
        }

        [Fact]
        public void EnemiesTakeNamesAndDescriptionsFromProfiles()
        {
            var p = new Point(3, 3);
            // One maker per enemy type. Building an enemy must already have filled its name and
            // description from profiles.
            var makers = new Func<Entity>[]
            {
                () => new Eye(p), () => new Spider(p), () => new Bat(p, 'r'),
                () => new Skeleton(p), () => new Wraith(p), () => new DarkHeart(p),
            };
            foreach (var make in makers)
            {
                Entity e = make();
                Assert.False(string.IsNullOrEmpty(Get<string>(e, "name")));
                Assert.False(string.IsNullOrEmpty(Get<string>(e, "description")));
                Assert.DoesNotContain("DEBUG", Get<string>(e, "name"));
            }

            var skeletonNames = new HashSet<string>();
            // The picks are random, so this relies on 200 skeletons being enough to draw both
            // names checked below.
            for (int i = 0; i < 200; i++)
                skeletonNames.Add(Get<string>(new Skeleton(p), "name"));
            Assert.Contains("Kelly", skeletonNames);
            Assert.Contains("Sarah", skeletonNames);
        }
    }
}
