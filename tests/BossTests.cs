/*
 * Plays boss fights on small floors built from text entries. Every finished fight must clear its
 * manager and give the player exactly one key. In the heart boss's 19-heart chain only the head
 * may be vulnerable, and the chain must follow its leader tile by tile.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace DarkHeartDungeon.Tests
{
    /// <summary>Boss fights that end give one key, and the heart boss's chain.</summary>
    public class BossTests : GameTest
    {
        /// <summary>
        /// The spider boss runs twice, once with six entries and once with the first four; each
        /// case must still give one key.
        /// </summary>
        [Theory]
        [InlineData("eyeboss", "4 3", "11 3")]
        [InlineData("spiderboss", "4 3", "5 3", "6 3", "7 3", "8 3", "9 3")]
        [InlineData("spiderboss", "4 3", "5 3", "6 3", "7 3")]
        [InlineData("skeletonboss", "4 3", "11 3")]
        public void AFinishedBossFightGivesOneKey(params string[] boss)
        {
            BasicFloor f = Play.Floor(Play.Open, new[] { "player 1 1" }.Concat(boss).ToArray());
            Play.Ready(f);
            Player p = Play.Player(f);
            // Fifty frames in, the fight must already have a manager and must not yet have given a
            // key.
            Play.Frames(f, 50);
            Assert.NotNull(Play.Manager(f));
            Assert.Equal(0, p.ItemKeys);
            // Every enemy is hit each frame; only those the manager has made vulnerable can die.
            for (int i = 0; i < 500 && Play.Manager(f) != null; i++)
            {
                foreach (Enemy e in Play.Enemies(f)) e.Health = 0;
                f.Update();
            }
            // The key count is checked ten frames after the manager clears, not on the frame it
            // clears.
            Play.Frames(f, 10);
            Assert.Null(Play.Manager(f));
            Assert.Equal(1, p.ItemKeys);
        }

        [Fact]
        public void TheHeartBossFallsOneHeartAtATimeThenGivesOneKey()
        {
            BasicFloor f = Play.Floor(Play.Open, "player 1 1", "heartboss");
            DarkHeartBossManager m = (DarkHeartBossManager)Play.Manager(f);
            // There are 19 hearts with the leader first, and the floor's enemy list holds the same
            // objects in the same order.
            Assert.Equal(19, m.bossHearts.Count);
            Assert.IsType<DarkHeartBossLeader>(m.bossHearts[0]);
            Assert.Equal(m.bossHearts.Cast<Enemy>(), Play.Enemies(f));
            Assert.All(m.bossHearts.Skip(1), h => Assert.IsType<DarkHeartBossFollower>(h));

            Play.Ready(f);
            Player p = Play.Player(f);
            int killed = 0;
            for (int i = 0; i < 500 && Play.Manager(f) != null; i++)
            {
                Assert.True(m.bossHearts.Skip(1).All(h => !h.Vulnerable));
                if (m.bossHearts.Count > 0 && m.bossHearts[0].Vulnerable && m.bossHearts[0].Alive)
                {
                    m.bossHearts[0].Health = 0;
                    killed++;
                }
                f.Update();
            }
            Play.Frames(f, 10);
            // Nineteen kills means each heart in turn was the vulnerable, living head of the list.
            Assert.Equal(19, killed);
            Assert.Null(Play.Manager(f));
            Assert.Equal(1, p.ItemKeys);
        }

        [Fact]
        public void AHeartBossFollowerStepsIntoTheTileTheOneAheadLeaves()
        {
            // With the player at (4, 2), one StayStill turn must put the leader at (4, 5) and the
            // first follower at (4, 6).
            BasicFloor f = Play.Floor(Play.Open, "player 4 2", "heartboss");
            Play.Ready(f);
            Point[] before = Play.Enemies(f).Select(e => e.OldPosition).ToArray();
            Play.Turn(f, "StayStill");
            Point[] after = Play.Enemies(f).Select(e => e.OldPosition).ToArray();

            // The leader takes its two steps toward the player; the chain moves up two places.
            Assert.Equal(new Point(4, 5), after[0]);
            Assert.Equal(new Point(4, 6), after[1]);
            // Heart i lands where heart i - 2 stood, because the leader moved two tiles.
            for (int i = 2; i < after.Length; i++)
                Assert.Equal(before[i - 2], after[i]);
        }
    }
}
