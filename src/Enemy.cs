/*
 * Picks an enemy's next step by flooding a 16 by 12 grid with a smell value that starts at the
 * player's tile and drops by one per tile, then stepping toward a neighbour with a higher value.
 * Tiles the enemy cannot enter, and tiles held or targeted by nearby enemies, are marked -1 and
 * stop the spread. Vertical steps are tried first, with a random chance of turning sideways
 * instead.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace DarkHeartDungeon
{
    public abstract class Enemy : Entity
    {
        public Enemy(Point start)
            : base(start)
        {
           
        }

        /// <summary>
        /// Reads the grid, player and neighbour positions from the arguments but uses this
        /// instance's CanOpenDoors; tiles must be at least 16 by 12.
        /// </summary>
        public virtual MoveDirection PathFind(Player player, Enemy me, List<Enemy> others, int[,] tiles, int distance=10)
        {
            int[,] smells = new int[16,12];
            for ( int i = 0; i < 16; i++)
            {
                for ( int j = 0; j < 12; j++)
                {
                    // Tile values below 2 or equal to 6 are enterable, and 2 only when
                    // CanOpenDoors is true.
                    if ((tiles[i, j] < 2 || tiles[i,j]==6 ||(tiles[i, j] == 2 && CanOpenDoors)))
                    {
                        bool bad = false;
                        for (int k = 0; k < others.Count; k++)
                        {
                            if (others[k] != me)
                            {
                                // Only enemies whose old position is within 1.5 tiles, so the
                                // eight surrounding tiles, block anything, and then only their old
                                // and new tiles.
                                if ((me.OldPosition.ToVector2() - others[k].OldPosition.ToVector2()).Length() < 1.5f)
                                {
                                    if (others[k].OldPosition.X == i && others[k].OldPosition.Y == j ||
                                    others[k].NewPosition.X == i && others[k].NewPosition.Y == j)
                                    {
                                        bad = true;
                                    }
                                }
                            }
                        }
                        if (!bad)
                            smells[i, j] = 0;
                        else
                            smells[i, j] = -1;
                    }
                    else
                        smells[i, j] = -1;
                }
            }
            // Open cells start at 0, so with distance 10 the player's tile gets 10, a tile three
            // steps away gets 7, and cells more than 10 steps away stay 0.
            SpreadSmell(player.NewPosition, distance, smells);

            if (me.NewPosition.Y > 0 && 
                smells[me.NewPosition.X, me.NewPosition.Y - 1] > smells[me.NewPosition.X, me.NewPosition.Y])
            {
                // random.Next(6) % 2 == 1 holds for 1, 3 and 5, so a better side tile wins about
                // half the time.
                if (me.NewPosition.X > 0 &&
                    smells[me.NewPosition.X - 1, me.NewPosition.Y] > smells[me.NewPosition.X, me.NewPosition.Y] && random.Next(6) % 2 == 1)
                {
                    return MoveDirection.Left;
                }
                else if (me.NewPosition.X < 15 &&
                    smells[me.NewPosition.X + 1, me.NewPosition.Y] > smells[me.NewPosition.X, me.NewPosition.Y] && random.Next(6) % 2 == 1)
                {
                    return MoveDirection.Right;
                }
                else
                    return MoveDirection.Up;
            }
            else if (me.NewPosition.Y < 11 && 
                smells[me.NewPosition.X, me.NewPosition.Y + 1] > smells[me.NewPosition.X, me.NewPosition.Y])
            {
                if (me.NewPosition.X > 0 &&
                    smells[me.NewPosition.X - 1, me.NewPosition.Y] > smells[me.NewPosition.X, me.NewPosition.Y] && random.Next(6) % 2 == 1)
                {
                    return MoveDirection.Left;
                }
                else if (me.NewPosition.X < 15 &&
                    smells[me.NewPosition.X + 1, me.NewPosition.Y] > smells[me.NewPosition.X, me.NewPosition.Y] && random.Next(6) % 2 == 1)
                {
                    return MoveDirection.Right;
                }
                else
                    return MoveDirection.Down;
            }
            else
            {
                // Neither vertical neighbour is higher, so only a side step can improve.
                if (me.NewPosition.X > 0 &&
                smells[me.NewPosition.X - 1, me.NewPosition.Y] > smells[me.NewPosition.X, me.NewPosition.Y])
                    return MoveDirection.Left;
                else if (me.NewPosition.X<15 &&
                smells[me.NewPosition.X + 1, me.NewPosition.Y] > smells[me.NewPosition.X, me.NewPosition.Y])
                    return MoveDirection.Right;
            }
            // Reached when no neighbour beats the current tile, such as on the player's tile or
            // when boxed in.
            return MoveDirection.Still;
        }

        protected void SpreadSmell(Point center, int smell, int[,] weights)
        {
            if (center.X < 0 || center.Y < 0 || center.X >= weights.GetLength(0) || center.Y >= weights.GetLength(1))
                return;
            // A cell is only raised, never lowered, so the recursion ends and a longer path cannot
            // overwrite a shorter one; -1 cells and values of 0 or less never spread.
            if (weights[center.X,center.Y]!=-1 && weights[center.X,center.Y] < smell)
            {
                weights[center.X, center.Y] = smell;
                SpreadSmell(center + new Point(1,0), smell - 1, weights);
                SpreadSmell(center + new Point(-1, 0), smell - 1, weights);
                SpreadSmell(center + new Point(0, 1), smell - 1, weights);
                SpreadSmell(center + new Point(0, -1), smell - 1, weights);
                
            }
        }
    }
}
