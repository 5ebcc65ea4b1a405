/*
 * Runs whole-game scenarios: reaching the exit, dying with and without a resurrection, restarting
 * a section, story-floor fades, music crossfades, credit floors and generated floors. The class
 * derives from GameTest, so each test starts and ends with the save and the trophies cleared. Play
 * builds floors from text, drives turns and reads private fields by reflection. Game builds a
 * GameScreen with Initialize, LoadContent and one Update, so a floor is current. Current then
 * reads that floor from the screen's private floors list and index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace DarkHeartDungeon.Tests
{
    /// <summary>The exit, death and restart, story, credit and procedural floors.</summary>
    public class FloorTests : GameTest
    {
        /// <summary>
        /// Builds the screen from whatever SaveData holds, so each test saves its campaign and
        /// floor before calling this.
        /// </summary>
        static GameScreen Game()
        {
            GameScreen g = new GameScreen();
            g.Initialize();
            g.LoadContent(TestGame.ContentManager);
            g.Update();
            return g;
        }

        static BasicFloor Current(GameScreen g) =>
            (BasicFloor)Play.Get<List<Floor>>(g, "floors")[Play.Get<int>(g, "currentFloor")];

        [Fact]
        public void TheExitSavesTheRunMovesOnAndGrantsTheTrophy()
        {
            Play.Campaign("Dungeon");
            // The run is saved on floor 8, and the test expects floor 9 in the save after the exit
            // is taken.
            SaveData.Floor = 8;
            SaveData.Save();
            GameScreen g = Game();
            BasicFloor f = Current(g);
            Player p = Play.Player(f);
            p.Health = 2;
            p.HealthPotions = 1;
            p.Daggers = 2;
            p.InvisibilityPotions = 3;
            p.Torches = 4;
            p.Resurrections = 5;
            int[,] t = Play.Tiles(f);
            // Scans the 16x12 grid column by column and takes the first tile with code 6, the
            // exit.
            Point exit = (from x in Enumerable.Range(0, 16) from y in Enumerable.Range(0, 12)
                          where t[x, y] == 6 select new Point(x, y)).First();
            // Both positions are set, so the player already stands on the exit and the next Update
            // handles it without a move.
            p.OldPosition = p.NewPosition = exit;

            g.Update();

            Assert.Equal(9, Play.Get<int>(g, "currentFloor"));
            SaveData.Load();
            // The save holds the next floor plus the health and item counts set above, carried
            // over unchanged.
            Assert.Equal(new[] { 9, 2, 1, 2, 3, 4, 5 }, new[] { SaveData.Floor, SaveData.Health, SaveData.HealthPotions,
                SaveData.Daggers, SaveData.InvisibilityPotions, SaveData.Torches, SaveData.Resurrections });
            // Clears the in-memory trophy flags, so only flags written to disk come back true.
            Play.ForgetTrophies();
            ProgressData.Load();
            Assert.True(ProgressData.EyePoker);
            Assert.False(ProgressData.Arachnicide);
        }

        [Fact]
        public void AnIdolRevivesAndWithoutOneTheGameIsOver()
        {
            BasicFloor f = Play.Floor(Play.Rooms, "player 3 3");
            Play.Ready(f);
            Player p = Play.Player(f);
            // In Rooms the player moves from (3, 3) down to (3, 4), so the revive is seen to send
            // him back to (3, 3).
            Play.Turn(f, "MoveDown");
            p.Resurrections = 1;
            p.Health = 0;
            f.Update();
            Assert.Equal(p.MaximumHealth, p.Health);
            Assert.Equal(new Point(3, 3), p.OldPosition);
            Assert.Equal(0, p.Resurrections);
            Assert.False(f.GameOver());

            // A save is written first so that its deletion on game over can be checked.
            SaveData.Save();
            p.Health = 0;
            f.Update();
            Assert.True(f.GameOver());
            Assert.False(SaveData.Exists());
        }

        [Fact]
        public void RestartGoesBackToTheSectionStart()
        {
            Play.Campaign("Dungeon");
            MetaData.Load();
            // The second section's first floor. The run starts one floor later with 3 daggers and
            // difficulty 2.
            int start = MetaData.FloorSectionNumbers[1];
            SaveData.Difficulty = 2;
            SaveData.Floor = start + 1;
            SaveData.Daggers = 3;
            SaveData.Save();
            GameScreen g = Game();
            Play.Player(Current(g)).Health = 0;
            g.Update();
            Assert.True(Current(g).GameOver());

            // The "Restart?" button.
            Play.Click(() => g.Update(), new Point(450, 420));

            // The restart returns to the section's first floor with health 2 and no daggers, both
            // on screen and in the save.
            Assert.Equal(start, Play.Get<int>(g, "currentFloor"));
            Assert.Equal(2, Play.Player(Current(g)).Health);
            SaveData.Load();
            Assert.Equal(new[] { start, 2, 0 }, new[] { SaveData.Floor, SaveData.Health, SaveData.Daggers });
        }

        [Fact]
        public void AStoryFloorFadesInHoldsFadesOutThenCompletes()
        {
            StoryFloor s = new StoryFloor(Play.File("0.05\n5\n0\n0\nHi!"));
            s.ReloadLevel();
            // The array is held by reference, so it shows each later Update's progress.
            float[] a = Play.Get<float[]>(s, "animationProgress");
            s.Update();
            // After one frame the first entry has started rising and the second has not.
            Assert.True(a[0] > 0 && a[1] == 0);
            // At most 100 frames are allowed for the fade-in to finish and fading out to begin.
            for (int i = 0; i < 100 && !Play.Get<bool>(s, "fadingOut"); i++)
            {
                Assert.False(s.FloorComplete());
                s.Update();
            }
            // During the next five frames every entry stays at full, and the floor is not yet
            // complete.
            for (int i = 0; i < 5; i++)
            {
                s.Update();
                Assert.All(a, x => Assert.True(x >= 1));
                Assert.False(s.FloorComplete());
            }
            // The frame after the hold, the first entry drops below full.
            s.Update();
            Assert.True(a[0] < 1);
            for (int i = 0; i < 100 && !s.FloorComplete(); i++) s.Update();
            Assert.True(s.FloorComplete());
        }

        [Fact]
        public void ANewThemeStartsOnceTheFadingOneHasStoppedAndFullStopEndsTheMusic()
        {
            MusicManager.LoadContent(TestGame.ContentManager);
            // Reads a private static theme instance by its field name.
            SoundEffectInstance Theme(string name) => (SoundEffectInstance)typeof(MusicManager)
                .GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            MusicManager.PlayBaseTheme();
            MusicManager.Update();
            MusicManager.PlaySpiderTheme();
            MusicManager.Update();
            // The bat theme is asked for while the base theme is still fading. After 101 updates
            // the base theme has stopped and the bat theme plays.
            MusicManager.PlayBatTheme();    // while the base theme still fades
            for (int i = 0; i < 101; i++) MusicManager.Update();
            Assert.Equal(SoundState.Stopped, Theme("baseThemeInstance").State);
            Assert.Equal(SoundState.Playing, Theme("batThemeInstance").State);

            MusicManager.FullStop();
            // One Update after FullStop is enough to stop the playing theme.
            MusicManager.Update();
            Assert.Equal(SoundState.Stopped, Theme("batThemeInstance").State);
        }

        [Fact]
        public void OnACreditFloorThePlayerStaysUnhurt()
        {
            // Fifteen credit lines come before the grid and entity lines.
            string credits = string.Concat(Enumerable.Repeat("Credits\n", 15));
            BasicFloor f = Play.Loaded(new CreditFloor(Play.File(credits + Play.Layout(Play.Open, "player 3 3", "spider 4 3"))));
            Play.Ready(f);
            Player p = Play.Player(f);
            Play.Turn(f, "StayStill");
            // A positive heartShatter shows the bite was registered, yet health stays at maximum.
            Assert.True(Play.Get<float>(p, "heartShatter") > 0);   // the spider's bite landed
            Assert.Equal(p.MaximumHealth, p.Health);
        }

        [Fact]
        public void AProceduralFloorHoldsThePlayerAndAWayOutAndItsBossesAreAt15_30_50()
        {
            // Indices 0, 14, 29 and 49 are floors 1, 15, 30 and 50. Only the first has no boss
            // manager.
            foreach (int n in new[] { 0, 14, 29, 49 })
            {
                ProceduralFloor f = new ProceduralFloor(n);
                f.ReloadLevel();
                Assert.Equal(n != 0, Play.Manager(f) != null);
                // The failure message gives the floor number counted from 1.
                Assert.True(ReachesExit(Play.Tiles(f), Play.Player(f).OldPosition), "floor " + (n + 1));
            }
        }

        // Floor, open and closed doors, the exit and locked doors (opened with the boss's key) pass.
        static bool ReachesExit(int[,] t, Point start)
        {
            // Sized to the 16x12 grid, marking tiles already taken from the queue.
            bool[,] seen = new bool[16, 12];
            // Breadth-first search from the player's tile.
            Queue<Point> open = new Queue<Point>(new[] { start });
            while (open.Count > 0)
            {
                Point q = open.Dequeue();
                // Bounds and repeats are checked when a tile is taken out of the queue, so the
                // same tile may be queued more than once and is then skipped.
                if (q.X < 0 || q.Y < 0 || q.X > 15 || q.Y > 11 || seen[q.X, q.Y]) continue;
                int tile = t[q.X, q.Y];
                // The exit is tested before marking, so reaching it ends the search at once.
                if (tile == 6) return true;
                seen[q.X, q.Y] = true;
                // Codes above 2, other than 7, are reached but not spread from. The start tile
                // spreads whatever its code. For example, a wall tile with code 3 beside floor is
                // marked and then dropped.
                if (tile > 2 && tile != 7 && q != start) continue;
                foreach (Point d in new[] { new Point(1, 0), new Point(-1, 0), new Point(0, 1), new Point(0, -1) })
                    open.Enqueue(q + d);
            }
            return false;
        }
    }
}
