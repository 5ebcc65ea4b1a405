/*
 * Makes an eye that steps in one fixed direction whenever it may act. It reuses Eye's PathFind
 * gate and pupil animation, but instead of rolling it resets nextDirection to the fixed direction
 * after every step.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace DarkHeartDungeon
{
    public class EyeStuck : Eye
    {
        private MoveDirection stuckDirection;
        public EyeStuck(Point start, int direction)
            : base(start)
        {
            // Codes are 0 Still, 1 Up, 2 Down, 3 Left and 4 Right, unlike Bat's 0-to-3 order.
            // Other values leave the field at the enum's default.
            if (direction == 0)
                stuckDirection = MoveDirection.Still;
            if (direction == 1)
                stuckDirection = MoveDirection.Up;
            if (direction == 2)
                stuckDirection = MoveDirection.Down;
            if (direction == 3)
                stuckDirection = MoveDirection.Left;
            if (direction == 4)
                stuckDirection = MoveDirection.Right;
            nextDirection = stuckDirection;
        }

        public override void ProcessDecision(Player player, List<Enemy> enemies, int[,] tiles)
        {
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

                nextDirection = stuckDirection;
            }
            else
                Skip();
        }
    }
}
