using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace DarkHeartDungeon.Tests
{
    /// <summary>Play on a floor: turns, items, light and the enemies by kind.</summary>
    public class PlayTests : GameTest
    {
        // Rooms: the player at (3,3) has a wall above, a closed door left, a chest right, the way down
        // to a corridor, an eye stuck moving right against a wall at (3,5), a locked door at (1,3)
        // and a bat in a corridor of its own at y = 8.
        static BasicFloor Rooms() => Play.Floor(Play.Rooms, "player 3 3", "eyeright 3 5", "bat 2 8 r");

        [Fact]
        public void ATurnMovesThePlayerThenTheEnemies()
        {
            BasicFloor f = Rooms();
            Play.Ready(f);
            Player p = Play.Player(f);
            int[,] tiles = Play.Tiles(f);
            Enemy eye = Play.Enemies(f)[0], bat = Play.Enemies(f)[1];

            // Bumps into terrain leave the player in place and do not end the turn.
            Play.Turn(f, "MoveUp");
            Play.Turn(f, "MoveLeft");
            Play.Turn(f, "MoveRight");
            Assert.Equal(new Point(3, 3), p.OldPosition);
            Assert.Equal(1, tiles[2, 3]);
            Assert.Equal(4, tiles[4, 3]);
            Assert.Equal(1, p.HealthPotions);
            Assert.Equal(new Point(2, 8), bat.OldPosition);

            // A step: the player arrives before the bat starts its two moves.
            Play.Queue(p, "MoveDown");
            while (Play.Get<bool>(f, "playerTurn")) f.Update();
            Assert.Equal(new Point(3, 4), p.OldPosition);
            Assert.Equal(new Point(2, 8), bat.NewPosition);
            Play.Idle(f);
            Assert.Equal(new Point(4, 8), bat.OldPosition);

            Play.Turn(f, "MoveDown");
            Assert.Equal(1, eye.Health);
            Assert.Equal(new Point(3, 4), p.OldPosition);

            Play.Turn(f, "MoveUp");
            Play.Turn(f, "MoveLeft");
            Play.Turn(f, "MoveLeft");
            Assert.Equal(7, tiles[1, 3]);
            p.ItemKeys = 1;
            Play.Turn(f, "MoveLeft");
            Assert.Equal(1, tiles[1, 3]);
            Assert.Equal(0, p.ItemKeys);
            Assert.Equal(new Point(2, 3), p.OldPosition);
        }

        [Fact]
        public void ItemsWorkFromTheSidebar()
        {
            BasicFloor f = Rooms();
            Play.Ready(f);
            Player p = Play.Player(f);
            Enemy eye = Play.Enemies(f)[0], bat = Play.Enemies(f)[1];

            p.Health = 1;
            p.HealthPotions = 1;
            Play.Click(f, Play.Potion);
            Assert.Equal(p.MaximumHealth, p.Health);
            Assert.Equal(0, p.HealthPotions);

            // Twelve turns of double damage: one bump kills the two-hit eye.
            p.Daggers = 1;
            Play.Click(f, Play.Dagger);
            Play.Turn(f, "MoveDown");
            Play.Turn(f, "MoveDown");
            Assert.False(eye.Alive);
            for (int i = 0; i < 10; i++)
            {
                Assert.Equal(2, p.Attack);
                Play.Turn(f, "StayStill");
            }
            Assert.Equal(1, p.Attack);

            p.InvisibilityPotions = 1;
            Play.Click(f, Play.Invisibility);
            Point batAt = bat.OldPosition;
            Play.Turn(f, "MoveRight");
            Assert.Equal(batAt, bat.OldPosition);
            Assert.Equal(6, p.InvisibilityDuration);

            // One torch on a tile: a second is not dropped where one stands.
            Play.Turn(f, "MoveRight");
            p.Torches = 2;
            Play.Click(f, Play.Torch);
            Play.Click(f, Play.Torch);
            List<Point> torches = Play.Get<List<Point>>(f, "torches");
            Assert.Equal(new[] { new Point(5, 4) }, torches);
            Assert.Equal(1, p.Torches);
            for (int i = 0; i < 5; i++) Play.Turn(f, "MoveRight");
            Assert.True(Play.Light(f, 5, 4) > 0);
            torches.Clear();
            f.Update();
            Assert.Equal(0, Play.Light(f, 5, 4));
        }

        [Fact]
        public void LightFollowsThePlayerStopsAtWallsAndDarkHeartsDarkenIt()
        {
            BasicFloor f = Play.Floor(Play.Rooms, "player 3 3");
            Play.Frames(f, 200);
            Assert.True(Play.Light(f, 3, 3) > 0);
            Assert.True(Play.Light(f, 3, 5) > 0);
            Assert.Equal(0, Play.Light(f, 3, 1));

            BasicFloor dark = Play.Floor(Play.Rooms, "player 3 3", "heart 3 5");
            Play.Frames(dark, 200);
            Assert.Equal(0, Play.Light(dark, 3, 5));
        }

        [Fact]
        public void EnemiesBehaveByKind()
        {
            BasicFloor f = Play.Floor(Play.Halves, "player 4 5", "eye 13 9", "eyeup 4 8", "eyeright 2 4",
                "spider 7 8", "bat 13 2 r", "skeleton 9 5", "heart 4 1", "wraith 5 5", "wraith 14 10", "eye 6 6");
            Play.Ready(f);
            Enemy[] e = Play.Enemies(f).ToArray();
            e[0].nextDirection = MoveDirection.Up;
            e[9].nextDirection = MoveDirection.Right;
            Play.Turn(f, "StayStill");

            Assert.Equal(new Point(13, 9), e[0].OldPosition);   // an eye out of reach skips its move
            Assert.Equal(new Point(7, 6), e[9].OldPosition);    // an eye in reach takes it
            Assert.Equal(new Point(4, 7), e[1].OldPosition);    // eyeup
            Assert.Equal(new Point(3, 4), e[2].OldPosition);    // eyeright
            Assert.Equal(5, Math.Abs(e[3].OldPosition.X - 4) + Math.Abs(e[3].OldPosition.Y - 5)); // the spider closes in
            Assert.Equal(new Point(14, 1), e[4].OldPosition);   // the bat flies right, then turns up at the wall
            Assert.Equal(1, Play.Tiles(f)[8, 5]);                // the skeleton opened the door
            Assert.Equal(new Point(9, 5), e[5].OldPosition);
            Assert.Equal(5f, e[5].DistanceToPlayer);            // its footsteps fall off with the distance
            Assert.Equal(new Point(4, 3), e[6].OldPosition);    // the heart takes two steps

            // Wraiths fade out in bright light and show in the dark.
            Play.Frames(f, 250);
            Assert.All(Play.Get<int[]>(e[7], "alpha"), a => Assert.Equal(0, a));
            Assert.All(Play.Get<int[]>(e[8], "alpha"), a => Assert.Equal(255, a));
        }
    }
}
