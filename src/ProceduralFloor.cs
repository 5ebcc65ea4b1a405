using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace DarkHeartDungeon
{
	public class ProceduralFloor : BasicFloor
	{
		private static int previousBoss = -1;

		private int floorNum;
		private long seed;

		public ProceduralFloor (int floorNumber) : base("Doesn't matter")
		{
			floorNum = floorNumber;
			previousBoss = -1;
		}
		protected override void LoadData ()
		{
			// Ticks modulo int.MaxValue always fits in an int, so the cast keeps the value and the
			// title can show the same seed that fed Random.
			seed = DateTime.Now.Ticks % (int.MaxValue);
			random = new Random ((int)seed);

			// Floors 14, 29 and 49 are zero-based, so the titles show them as floors 15, 30 and
			// 50.
			if (floorNum == 14 || floorNum == 29 || floorNum == 49) {
				int bossNum;
				// Re-rolls until the boss differs from previousBoss. Random.Next(3) yields only 0,
				// 1 or 2.
				do {
					bossNum = random.Next (3);
				} while (bossNum == previousBoss);
				previousBoss = bossNum;

				//Take a Parameter for boss number
				if (bossNum == 0) {
					ProduceEyeBoss ();
				} else if (bossNum == 1) {
					ProduceSpiderBoss ();
				} else if (bossNum == 2) {
					ProduceWraithBoss ();
				} else if (bossNum == 3) {
					ProduceSkeletonBoss ();
				} else {
					ProduceNormalRoom ();
				}
			} else {
				ProduceNormalRoom ();
			}
		}
		private void ProduceNormalRoom ()
		{
			bool isFloorGood = true;
			do {
				isFloorGood = true;

				//New Title
				title="Floor "+(floorNum+1)+", Seed "+seed;

				// Fill the room in with walls
				for (int i = 0; i < 16; i++) {
					for (int j = 0; j < 12; j++) {
						tiles [i, j] = 3;
					}
				}

				// Then remove the ones we want.
				// We chose to remove squares in a doctor-checker board pattern of squares and pillars
				// Like so: X is wall. O is hole.
				// XXXXXXXXXXXX
				// XOXOXOXOXOXX
				// X0X0X000X0XX
				// XXXXXXXXXXXX
				// They are in sections
				// |  |  |  |  X
				// --+--+--+--+-
				// |  |  |  |  X
				// --+--+--+--+-
				// |  |  |  |  X
				// --+--+--+--+-
				// XXXXXXXXXXXXX

				// We first have to decide how many of each
				int columns = 3 + random.Next (2);//# of columns of space
				int rows = 3 + random.Next (3);//# of row of space

				int[] columnWidths = new int[columns];
				int[] rowHeights = new int[rows];
				// Ranges from 0 to 5. Next(0) and Next(1) both return 0, so a value of 0 or 1
				// always opens the whole wall. A value of m gives a door (tile 2) with chance (m -
				// 1)/m.
				int pathwayChanceMax = random.Next (5) + random.Next (2);//higher is more chance to block
				// The middle term is Next(10 - columns - rows), whose argument is at least 1 here.
				// Each section is blocked with a chance of 1 in pillarChanceMax, so larger values
				// give fewer pillars.
				int pillarChanceMax = 4 + random.Next (10 - columns - rows) + random.Next (3); ;//10 is the maximum total size. rooms will be cut if greater.

				//Randomly divide the rooms
				for (int i = 0; i < columnWidths.Length; i++) {
					columnWidths [i] = 1;
				}
				for (int i = 0; i < rowHeights.Length; i++) {
					rowHeights [i] = 1;
				}
				// Each column starts at width 1, and this loop adds 11 - 2*columns more. The
				// widths then sum to 11 - columns, and with one wall between columns the last open
				// column index is 10, leaving column 11 as border. With 3 columns, 5 extra cells
				// are spread and the widths sum to 8.
				for (int i = 2 * columns - 1; i < 10; i++) {
					columnWidths [random.Next (columns)]++;
				}
				// Same rule on the first axis: heights sum to 15 - rows, so the last open index is
				// 14 and index 15 stays wall. With 4 rows, 8 extra cells are spread and the
				// heights sum to 11.
				for (int i = 2 * rows - 1; i < 14; i++) {
					rowHeights [random.Next (rows)]++;
				}

				//Block some of the columns and rows
				int[,] spacesToBlock = new int[rows, columns];
				for (int i = 0; i < rows; i++) {
					for (int j = 0; j < columns; j++) {
						if ((random.Next (pillarChanceMax) == 1)) {
							spacesToBlock [i, j] = 3; //Blocks a given space
						} else {
							spacesToBlock [i, j] = 0; //Opens a given space
						}
					}
				}

				//Make an off-set grid version of the ints
				List<Point> pathways=new List<Point>();
				for (int i = 0; i < rows; i++) {
					for (int j = 0; j < columns; j++) {
						//Fill in new squares on spacesgrid
						int rowY = 1;
						int columnX = 1;
						for (int k = 0; k < i; k++) {
							// The offset skips earlier sections plus one dividing wall for each,
							// starting after the border at index 1.
							rowY += rowHeights [k]+1;
						}
						for (int l=0;l<j;l++) {
							columnX += columnWidths [l]+1;
						}

						for (int k = 0; k < rowHeights[i]; k++) {
							for (int l = 0; l < columnWidths[j]; l++) {
								tiles [rowY + k,columnX + l] = spacesToBlock [i, j];
							}
						}

						//Add in New passways.
						if (spacesToBlock [i, j] == 0) {
							if (i > 0 && spacesToBlock [i - 1, j] == 0) {
								if (random.Next (pathwayChanceMax) != 0) {
									int x = rowY - 1;
									int y = columnX + random.Next (columnWidths [j]);
									tiles [x, y] = 2;
									pathways.Add (new Point(x, y));
								} else {
									//Add a passageway
									for (int k = 0; k < columnWidths [j]; k++) {
										tiles [rowY - 1, columnX+ k] = 0;
									}
								}
							}
							if (j > 0 && spacesToBlock [i, j - 1] == 0) {
								// Side-by-side sections get a door three times in four; otherwise
								// the whole dividing wall is opened.
								if (random.Next(4) != 1) {
									int x = rowY + random.Next (rowHeights [i]);
									int y = columnX - 1;
									tiles [x, y] = 2;
									pathways.Add(new Point(x, y));
								} else {
									//Add a passageway
									for (int k = 0; k < rowHeights [i]; k++) {
										tiles [rowY + k, columnX- 1] = 0;
									}
								}
							}
						}
					}
				}
				//pathways randomly eliminated
				for (int i = pathways.Count-1; i >= 0; i--) {
					int[,] pathable = new int[16,12];
					for (int j=0;j<16;j++) {
						for (int k = 0; k < 12; k++) {
							if (tiles [j,k] != 3) {
								pathable [j, k] = -1;
							} else {
								pathable [j, k] = 999;
							}
						}
					}
					int x = pathways [i].X;
					int y = pathways [i].Y;
					// Treats the door as blocked, then floods from the open cell on one side of
					// it.
					pathable [x, y] = 999;
					//Get original location
					if (pathable [x, y - 1] == -1) {
						pathfind (pathable, x, y - 1, 80);
					}else {
						pathfind (pathable, x - 1, y, 80);
					}
					//Get points on both sides, and under
					if (pathable [x, y - 1] != -1 && pathable [x, y + 1] != -1 && pathable [x - 1, y] != -1 && pathable [x + 1, y] != -1 && random.Next (6)!=2) {
						tiles [x, y] = 3;
						pathways.RemoveAt (i);
					}
				}
				//Add doors and treasure
				List<Point> deadEnds = new List<Point> ();
				for (int i = 1; i < 15; i++) {
					for (int j = 1; j < 11; j++) {
						int surroundedCount = 0;
						if (tiles [i - 1, j] == 3) {
							surroundedCount++;
						}
						if (tiles [i + 1, j] == 3) {
							surroundedCount++;
						}
						if (tiles [i, j - 1] == 3) {
							surroundedCount++;
						}
						if (tiles [i, j + 1] == 3) {
							surroundedCount++;
						}
						// Three wall neighbours marks a corridor end; these become candidates for
						// the stairs and treasure.
						if (tiles [i, j] == 0 && surroundedCount == 3) {
							deadEnds.Add (new Point (i, j));
						}
					}
				}
				// With fewer than three ends, cells with two wall neighbours are added too. Cells
				// with three walls cannot match again, so this adds no duplicates.
				if (deadEnds.Count < 3) {
					for (int i = 1; i < 15; i++) {
						for (int j = 1; j < 11; j++) {
							int surroundedCount = 0;
							if (tiles [i - 1, j] == 3) {
								surroundedCount++;
							}
							if (tiles [i + 1, j] == 3) {
								surroundedCount++;
							}
							if (tiles [i, j - 1] == 3) {
								surroundedCount++;
							}
							if (tiles [i, j + 1] == 3) {
								surroundedCount++;
							}
							if (tiles [i, j] == 0 && surroundedCount == 2) {
								deadEnds.Add (new Point (i, j));
							}
						}
					}
				}

				//Get Stairs To next room
				int stairsNum = random.Next (deadEnds.Count);
				Point stairPoint = deadEnds [stairsNum];
				deadEnds.RemoveAt (stairsNum);
				// The stairs spot is removed from the list first, so it can never be turned into a
				// chest.
				tiles [stairPoint.X, stairPoint.Y] = 6;

				for (int i = 0; i < deadEnds.Count; i++) {
					// Each remaining end becomes a chest with a chance of 1 in (count +
					// difficulty), and only when that sum exceeds 2.
					if (random.Next (deadEnds.Count + SaveData.Difficulty) == 2) {
						//Randomly pick a treasure point
						tiles [deadEnds [i].X, deadEnds [i].Y] = 5; //Make it a treasure chest
					}
				}


				//Find Player Start. Pathfind From Stairs
				int[,] tempWinnable = new int[16,12];
				for (int i = 0; i < 16; i++) {
					for (int j = 0; j < 12; j++) {
						// Chests count as blocked here, so the distance to the stairs ignores
						// routes through them.
						if (tiles [i, j] != 3 && tiles[i,j]!=5) {
							tempWinnable [i, j] = -1;
						} else {
							tempWinnable [i, j] = 999;
						}
					}
				}
				pathfind (tempWinnable, stairPoint.X, stairPoint.Y, 100);

				//Then go from lowest to highest until you meet the conditions
				int lowestWinnable = 998;
				Point winningSpace = new Point (1, 1);
				for (int i = 0; i < 16; i++) {
					for (int j = 0; j < 12; j++) {
						if (tempWinnable [i, j] != -1) {
							if (tempWinnable [i, j] < lowestWinnable) {
								lowestWinnable = tempWinnable [i, j];
								winningSpace = new Point (i, j);
							}
						}
					}
				}
				player = new Player (winningSpace);



				//Check for winnable floor, after this point it's off to randomly create enemies and everything else for the floor
				if (lowestWinnable > 90) {
					//if it is not winnable we need to remake it
					System.Console.Out.WriteLine ("Current floor is mediocre, remaking.");
					isFloorGood = false;
				}


				//Time to Add Enemies and etc randomly
				if (isFloorGood) {
					enemies = new List<Enemy> ();

					//Find Player Start. Pathfind From Stairs
					int[,] pathable = new int[16,12];
					for (int i = 0; i < 16; i++) {
						for (int j = 0; j < 12; j++) {
							// Stairs are blocked here as well, so enemies are spaced by walking
							// distance that does not pass over the stairs.
							if (tiles [i, j] != 3 && tiles[i,j]!=5 && tiles[i,j]!=6) {
								pathable [i, j] = -1;
							} else {
								pathable [i, j] = 999;
							}
						}
					}
					pathfind (pathable, player.OldPosition.X, player.OldPosition.Y, 80);


					//Actually Add the enemies
					for (int i=1;i<15;i++) {
						for (int j=1;j<11;j++) {
							// Starting from 80, a value under 74 means at least 7 steps from the
							// player, which keeps spawns out of reach at the start.
							if (tiles [i, j] == 0 && pathable [i, j] < 74 && pathable [i, j] != -1) {
								// On floor 0 at difficulty 0 this is 3 in 45. Each level of
								// difficulty shrinks the range by 3, and every 8 floors widens the
								// pass band by 1.
								if (random.Next (45-SaveData.Difficulty*3) < 3 + floorNum/8) {
									// The range grows by one every three floors, while the Eye
									// cut-off shrinks. On floor 0, rolls 0 to 22 give Eye, 23 to
									// 27 Spider, 28 to 29 Bat and 30 Skeleton. Wraith needs
									// floorNum of at least 15 and DarkHeart at least 27.
									int enemyType = random.Next(31+floorNum/3);
									if (enemyType < 23-floorNum/3) {
										enemies.Add (new Eye (new Point (i, j)));
									} else if (enemyType < 28) {
										enemies.Add (new Spider (new Point (i, j)));
									}else if(enemyType<30){

										enemies.Add (new Bat (new Point (i, j),'r'));
									} else if (enemyType < 35) {
										enemies.Add (new Skeleton (new Point (i, j)));
									} else if (enemyType < 39) {
										//Make sure we can win with the Wraith.
										//Make a new playmap, with (i,j) impassable. If you can still reach the stairs then it's clear. Establishes a long connecting passage.
										int[,] tempTiles=new int[16,12];
										for (int x = 0; x < 16; x++) {
											for (int y = 0; y < 12; y++) {
												if (tiles [x, y] != 3 && tiles [x, y] != 5) {
													tempTiles [x, y] = -1;
												} else {
													tempTiles [x, y] = 999;
												}
											}
										}
										//if this space is a GUARANTEED space (ie. it is a hallway)
										tempTiles [i, j] = 999;
										//Add the other Wraiths that are not yet added because we want all wraiths to connect
										foreach (Enemy e in enemies) {
											if (e is Wraith) {
												tempTiles [e.OldPosition.X, e.OldPosition.Y]=999;
											}
										}


										pathfind (tempTiles, player.OldPosition.X, player.OldPosition.Y, 80);
										if (tempTiles [stairPoint.X, stairPoint.Y] != -1 && tempTiles [stairPoint.X, stairPoint.Y] < 80) {
											enemies.Add (new Wraith (new Point (i, j)));
										}
									} else {
										enemies.Add (new DarkHeart (new Point (i, j)));
									}
								}
							} else {
								// Open cells the player cannot reach within range are filled in as
								// walls.
								if (pathable [i, j] == -1) {
									tiles [i, j] = 3;
								}
							}
						}
					}
					//Gotta add to the floor required data

					//create a light set
					light = new int[80, 60];
					for (int x = 0; x < 80; x++) {
						for (int y = 0; y < 60; y++) {
							light [x, y] = 0;
						}
					}
					torches = new List<Point> ();
				}
			} while(!isFloorGood);
		}

		private void ProduceEyeBoss ()
		{
			title="Floor "+(floorNum+1)+", Eye Boss";

			//Fill Room up with Walls
			for (int i = 0; i < 16; i++) {
				for (int j = 0; j < 12; j++) {
					tiles [i, j] = 3;
				}
			}

			//Randomly generate the map.
			//This uses corridors of doors and pathways.
			bool[] isBlocked=new bool[12];
			//For blocking out squares of the room like Dracula boss fight
			isBlocked [0] = random.Next (2) == 0; //if false, it will block the Dark heart space, otherwise the normal space
			isBlocked [1] = random.Next (2) == 0;
			for (int i = 2; i < 7; i++) {
				isBlocked [i] = random.Next (4) == 0;
			}
			isBlocked [7] = random.Next (3) == 0;
			isBlocked [8] = random.Next (5) == 0;
			isBlocked [9] = random.Next (5) == 0;
			isBlocked [10] = random.Next (5) == 0;
			isBlocked [11] = random.Next (5) == 0;

			//Clear Out the Inner Area
			for (int i = 1; i < 15; i++) {
				for (int j = 1; j < 11; j++) {
					tiles [i, j] = 0;
				}
			}

			//Add in holes
			//Top Left
			if (isBlocked [3]) {
				tiles [1, 1] = 3;
				tiles [2, 1] = 3;
				tiles [1, 2] = 3;
				tiles [2, 2] = 3;
			}
			//Top Right
			if (isBlocked [4]) {
				tiles [13, 1] = 3;
				tiles [14, 1] = 3;
				tiles [13, 2] = 3;
				tiles [14, 2] = 3;
			}
			//Bottom Left
			if (isBlocked [5]) {
				tiles [1, 9] = 3;
				tiles [2, 9] = 3;
				tiles [1, 10] = 3;
				tiles [2, 10] = 3;
			}
			//Bottom Right
			if (isBlocked [6]) {
				tiles [13, 9] = 3;
				tiles [14, 9] = 3;
				tiles [13, 10] = 3;
				tiles [14, 10] = 3;
			}
			//Center
			if (isBlocked [7]) {
				tiles [7, 5] = 3;
				tiles [8, 5] = 3;
				tiles [7, 6] = 3;
				tiles [8, 6] = 3;
			}
			//Top Center Left
			if (isBlocked [8]) {
				tiles [3, 1] = 3;
				tiles [4, 1] = 3;
				tiles [5, 1] = 3;
				tiles [6, 1] = 3;
				tiles [7, 1] = 3;
			}
			//Top Center Right
			if (isBlocked [9]) {
				tiles [8, 1] = 3;
				tiles [9, 1] = 3;
				tiles [10, 1] = 3;
				tiles [11, 1] = 3;
				tiles [12, 1] = 3;
			}
			//Bottom Center Left
			if (isBlocked [10]) {
				tiles [3, 10] = 3;
				tiles [4, 10] = 3;
				tiles [5, 10] = 3;
				tiles [6, 10] = 3;
				tiles [7, 10] = 3;
			}
			//Bottom Center Right
			if (isBlocked [11]) {
				tiles [8, 10] = 3;
				tiles [9, 10] = 3;
				tiles [10, 10] = 3;
				tiles [11, 10] = 3;
				tiles [12, 10] = 3;
			}


			//Corners
			//TopLeft
			int exit1 = random.Next (4);
			if (exit1 == 0) {
				tiles [1, 1] = 6;
				tiles [2, 1] = 3;
				tiles [1, 2] = 0;
				if (isBlocked [0]) {
					tiles [2, 2] = 3;
					tiles [1, 3] = 7;
				} else {
					tiles [2, 2] = 7;
					tiles [1, 3] = 3;
				}
				tiles [2, 3] = 3;
			} else if (exit1 == 1) {
				tiles [14, 1] = 6;
				tiles [13, 1] = 3;
				tiles [14, 2] = 0;
				if (isBlocked [0]) {
					tiles [13, 2] = 3;
					tiles [14, 3] = 7;
				} else {
					tiles [13, 2] = 7;
					tiles [14, 3] = 3;
				}
				tiles [13, 3] = 3;
			} else if (exit1 == 2) {
				tiles [1, 10] = 6;
				tiles [2, 10] = 3;
				tiles [1, 9] = 0;
				if (isBlocked [0]) {
					tiles [2, 9] = 3;
					tiles [1, 8] = 7;
				} else {
					tiles [2, 9] = 7;
					tiles [1, 8] = 3;
				}
				tiles [2, 8] = 3;
			} else {
				tiles [14, 10] = 6;
				tiles [13, 10] = 3;
				tiles [14, 9] = 0;
				if (isBlocked [0]) {
					tiles [13, 9] = 3;
					tiles [14, 8] = 7;
				} else {
					tiles [13, 9] = 7;
					tiles [14, 8] = 3;
				}
				tiles [13, 8] = 3;
			}
			int exit2 = -1;
			do {
				exit2 = random.Next (4);
			} while(exit2 == exit1);
			if (exit2 == 0) {
				tiles [1, 1] = 0;
				tiles [2, 1] = 3;
				tiles [1, 2] = 0;
				if (isBlocked [1]) {
					tiles [2, 2] = 3;
					tiles [1, 3] = 2;
				} else {
					tiles [2, 2] = 2;
					tiles [1, 3] = 3;
				}
				tiles [2, 3] = 3;
				player = new Player (new Point (1, 1));
			} else if (exit2 == 1) {
				tiles [14, 1] = 0;
				tiles [13, 1] = 3;
				tiles [14, 2] = 0;
				if (isBlocked [1]) {
					tiles [13, 2] = 3;
					tiles [14, 3] = 2;
				} else {
					tiles [13, 2] = 2;
					tiles [14, 3] = 3;
				}
				tiles [13, 3] = 3;
				player = new Player (new Point (14, 1));
			} else if (exit2 == 2) {
				tiles [1, 10] = 0;
				tiles [2, 10] = 3;
				tiles [1, 9] = 0;
				if (isBlocked [1]) {
					tiles [2, 9] = 3;
					tiles [1, 8] = 2;
				} else {
					tiles [2, 9] = 2;
					tiles [1, 8] = 3;
				}
				tiles [2, 8] = 3;
				player = new Player (new Point (1, 10));
			} else {
				tiles [14, 10] = 0;
				tiles [13, 10] = 3;
				tiles [14, 9] = 0;
				if (isBlocked [1]) {
					tiles [13, 9] = 3;
					tiles [14, 8] = 2;
				} else {
					tiles [13, 9] = 2;
					tiles [14, 8] = 3;
				}
				tiles [13, 8] = 3;
				player = new Player (new Point (14, 10));
			}



			//Now Add in the Eyes
			enemies = new List<Enemy> ();
			//create a light set
			light = new int[80, 60];
			for (int x = 0; x < 80; x++) {
				for (int y = 0; y < 60; y++) {
					light [x, y] = 0;
				}
			}
			torches = new List<Point> ();
			//A list to keep track of the enemies in this game, then update them accordingly in the main game loop  
			bossManager = new EyeBossManager();
			//This is how tough the game is by default
			int maxEyes = 3 + (floorNum+1)/5 + random.Next(1 + SaveData.Difficulty*2);
			int outputCounter = 0;
			for (int i = 3; i < 13; i++) {
				for (int j = 3; j < 9; j++) {
					if (tiles [i, j] == 0 && enemies.Count < maxEyes) {
						// outputCounter grows with each open cell tried, so later cells are
						// likelier to spawn until maxEyes is reached.
						if (random.Next (16 + outputCounter - enemies.Count) > 34 - maxEyes) {
							BossEye e = new BossEye (new Point (i, j));
							enemies.Add (e);
							((EyeBossManager)bossManager).bossEyes.Add (e);
						}
						outputCounter++;
					}
				}
			}
		}

		private void ProduceSpiderBoss ()
		{
			title = "Floor " + (floorNum + 1) + ", Spider Boss";

			//Fill Room up with Walls
			for (int i = 0; i < 16; i++) {
				for (int j = 0; j < 12; j++) {
					tiles [i, j] = 3;
				}
			}

			//Randomly generate the map.
			//This uses corridors of doors and pathways.
			bool[] isBlocked = new bool[12];
			//For blocking out squares of the room like Dracula boss fight
			isBlocked [0] = random.Next (2) == 0; //if false, it will block the first space closest to inner corner, otherwise the space close to the wall
			isBlocked [1] = random.Next (2) == 0;
			isBlocked [2] = random.Next (4) == 0;
			for (int i = 3; i < 7; i++) {
				isBlocked [i] = random.Next (2) == 0;
			}
			// The centre block is always walled in the spider arena.
			isBlocked [7] = true;
			for (int i = 8; i < 12; i++) {
				isBlocked [i] = random.Next (2) == 0;
			}

			//Clear Out the Inner Area
			for (int i = 1; i < 15; i++) {
				for (int j = 1; j < 11; j++) {
					tiles [i, j] = 0;
				}
			}

			//Add in holes
			//Top Left
			if (isBlocked [3]) {
				tiles [1, 1] = 3;
				tiles [2, 1] = 3;
				tiles [1, 2] = 3;
				tiles [2, 2] = 3;
			}
			//Top Right
			if (isBlocked [4]) {
				tiles [13, 1] = 3;
				tiles [14, 1] = 3;
				tiles [13, 2] = 3;
				tiles [14, 2] = 3;
			}
			//Bottom Left
			if (isBlocked [5]) {
				tiles [1, 9] = 3;
				tiles [2, 9] = 3;
				tiles [1, 10] = 3;
				tiles [2, 10] = 3;
			}
			//Bottom Right
			if (isBlocked [6]) {
				tiles [13, 9] = 3;
				tiles [14, 9] = 3;
				tiles [13, 10] = 3;
				tiles [14, 10] = 3;
			}
			//Center
			if (isBlocked [7]) {
				tiles [7, 5] = 3;
				tiles [8, 5] = 3;
				tiles [7, 6] = 3;
				tiles [8, 6] = 3;
			}
			//Top Center Left
			if (isBlocked [8]) {
				tiles [3, 1] = 3;
				tiles [4, 1] = 3;
				tiles [5, 1] = 3;
				tiles [6, 1] = 3;
				tiles [7, 1] = 3;
			}
			//Top Center Right
			if (isBlocked [9]) {
				tiles [8, 1] = 3;
				tiles [9, 1] = 3;
				tiles [10, 1] = 3;
				tiles [11, 1] = 3;
				tiles [12, 1] = 3;
			}
			//Bottom Center Left
			if (isBlocked [10]) {
				tiles [3, 10] = 3;
				tiles [4, 10] = 3;
				tiles [5, 10] = 3;
				tiles [6, 10] = 3;
				tiles [7, 10] = 3;
			}
			//Bottom Center Right
			if (isBlocked [11]) {
				tiles [8, 10] = 3;
				tiles [9, 10] = 3;
				tiles [10, 10] = 3;
				tiles [11, 10] = 3;
				tiles [12, 10] = 3;
			}


			//Corners
			//TopLeft
			int exit1 = random.Next (4);
			if (exit1 == 0) {
				tiles [1, 1] = 6;
				tiles [2, 1] = 3;
				tiles [1, 2] = 0;
				if (isBlocked [0]) {
					tiles [2, 2] = 3;
					tiles [1, 3] = 7;
				} else {
					tiles [2, 2] = 7;
					tiles [1, 3] = 3;
				}
				tiles [2, 3] = 3;
			} else if (exit1 == 1) {
				tiles [14, 1] = 6;
				tiles [13, 1] = 3;
				tiles [14, 2] = 0;
				if (isBlocked [0]) {
					tiles [13, 2] = 3;
					tiles [14, 3] = 7;
				} else {
					tiles [13, 2] = 7;
					tiles [14, 3] = 3;
				}
				tiles [13, 3] = 3;
			} else if (exit1 == 2) {
				tiles [1, 10] = 6;
				tiles [2, 10] = 3;
				tiles [1, 9] = 0;
				if (isBlocked [0]) {
					tiles [2, 9] = 3;
					tiles [1, 8] = 7;
				} else {
					tiles [2, 9] = 7;
					tiles [1, 8] = 3;
				}
				tiles [2, 8] = 3;
			} else {
				tiles [14, 10] = 6;
				tiles [13, 10] = 3;
				tiles [14, 9] = 0;
				if (isBlocked [0]) {
					tiles [13, 9] = 3;
					tiles [14, 8] = 7;
				} else {
					tiles [13, 9] = 7;
					tiles [14, 8] = 3;
				}
				tiles [13, 8] = 3;
			}
			int exit2 = -1;
			do {
				exit2 = random.Next (4);
			} while(exit2 == exit1);
			if (exit2 == 0) {
				tiles [1, 1] = 0;
				tiles [2, 1] = 3;
				tiles [1, 2] = 0;
				if (isBlocked [1]) {
					tiles [2, 2] = 3;
					tiles [1, 3] = 2;
				} else {
					tiles [2, 2] = 2;
					tiles [1, 3] = 3;
				}
				tiles [2, 3] = 3;
				player = new Player (new Point (1, 1));
			} else if (exit2 == 1) {
				tiles [14, 1] = 0;
				tiles [13, 1] = 3;
				tiles [14, 2] = 0;
				if (isBlocked [1]) {
					tiles [13, 2] = 3;
					tiles [14, 3] = 2;
				} else {
					tiles [13, 2] = 2;
					tiles [14, 3] = 3;
				}
				tiles [13, 3] = 3;
				player = new Player (new Point (14, 1));
			} else if (exit2 == 2) {
				tiles [1, 10] = 0;
				tiles [2, 10] = 3;
				tiles [1, 9] = 0;
				if (isBlocked [1]) {
					tiles [2, 9] = 3;
					tiles [1, 8] = 2;
				} else {
					tiles [2, 9] = 2;
					tiles [1, 8] = 3;
				}
				tiles [2, 8] = 3;
				player = new Player (new Point (1, 10));
			} else {
				tiles [14, 10] = 0;
				tiles [13, 10] = 3;
				tiles [14, 9] = 0;
				if (isBlocked [1]) {
					tiles [13, 9] = 3;
					tiles [14, 8] = 2;
				} else {
					tiles [13, 9] = 2;
					tiles [14, 8] = 3;
				}
				tiles [13, 8] = 3;
				player = new Player (new Point (14, 10));
			}



			//Now Add in the Spiders
			enemies = new List<Enemy> ();
			//create a light set
			light = new int[80, 60];
			for (int x = 0; x < 80; x++) {
				for (int y = 0; y < 60; y++) {
					light [x, y] = 0;
				}
			}
			torches = new List<Point> ();
			//A list to keep track of the enemies in this game, then update them accordingly in the main game loop  
			bossManager = new SpiderBossManager ();
			
			//calculate # of spiders;
			int maxSpiders = 9 + 3 * ((floorNum+1) / 14) + 3 * random.Next(1 + SaveData.Difficulty);
			//Candidate spawn points, picked randomly below
			List<Point> randomSet = new List<Point>();
			randomSet.Add(new Point(4,2));
			randomSet.Add(new Point(5,2));
			randomSet.Add(new Point(6,2));
			randomSet.Add(new Point(7,2));
			randomSet.Add(new Point(8,2));
			randomSet.Add(new Point(9,2));
			randomSet.Add(new Point(10,2));
			randomSet.Add(new Point(11,2));
			randomSet.Add(new Point(4,4));
			randomSet.Add(new Point(7,4));
			randomSet.Add(new Point(8,4));
			randomSet.Add(new Point(11,4));
			randomSet.Add(new Point(1,5));
			randomSet.Add(new Point(3,5));
			randomSet.Add(new Point(4,5));
			randomSet.Add(new Point(6,5));
			randomSet.Add(new Point(9,5));
			randomSet.Add(new Point(11,5));
			randomSet.Add(new Point(12,5));
			randomSet.Add(new Point(14,5));
			randomSet.Add(new Point(1,6));
			randomSet.Add(new Point(3,6));
			randomSet.Add(new Point(4,6));
			randomSet.Add(new Point(6,6));
			randomSet.Add(new Point(9,6));
			randomSet.Add(new Point(11,6));
			randomSet.Add(new Point(12,6));
			randomSet.Add(new Point(14,6));
			randomSet.Add(new Point(4,7));
			randomSet.Add(new Point(7,7));
			randomSet.Add(new Point(8,7));
			randomSet.Add(new Point(11,7));
			randomSet.Add(new Point(4,9));
			randomSet.Add(new Point(5,9));
			randomSet.Add(new Point(6,9));
			randomSet.Add(new Point(7,9));
			randomSet.Add(new Point(8,9));
			randomSet.Add(new Point(9,9));
			randomSet.Add(new Point(10,9));
			randomSet.Add(new Point(11,9));

			for (int i = 0; i < maxSpiders; i++) {
				int spawnIndex = random.Next(randomSet.Count);
				BossSpider e = new BossSpider(randomSet[spawnIndex]);
				// Removing the picked point keeps two spiders from sharing a cell.
				randomSet.RemoveAt(spawnIndex);
				enemies.Add (e);
				((SpiderBossManager)bossManager).bossSpiders.Add (e);
			}
		}
		private void ProduceSkeletonBoss ()
		{
			title = "Floor " + (floorNum + 1) + ", Seed " + seed;
			//Fill Room up with Walls
			for (int i = 0; i < 16; i++) {
				for (int j = 0; j < 12; j++) {
					tiles [i, j] = 3;
				}
			}
		}
		private void ProduceWraithBoss ()
		{
			//New Title
			title = "Floor " + (floorNum + 1) + ", Wraith Boss";

			//Fill Room up with Walls
			for (int i = 0; i < 16; i++) {
				for (int j = 0; j < 12; j++) {
					tiles [i, j] = 3;
				}
			}

			//Get evenly distributed yet random points, by having 1 space of walls in between them in both dimensions
			//We start with a list of 35 potential points
			List<Point> potentialPoints;
			potentialPoints = new List<Point> ();
			// Odd indexes give 7 by 5 cells, 35 in all, each with one wall between neighbours.
			for (int i = 1; i < 14; i += 2) {
				for (int j = 1; j < 10; j += 2) {
					tiles [i, j] = 0;
					potentialPoints.Add (new Point (i, j));
				}
			}
			//We add points to the current group randomly until no other points can be added.
			//We then randomly connect those points, and then pretend the rest of the space is unwalkable, except for points yet not walked

			//Make a set up the chosen one's
			List<Point> chosenPoints;
			chosenPoints = new List<Point> ();
			int randomPointLocation = random.Next (potentialPoints.Count);
			// The first point picked becomes the stairs, so the maze grows outward from it.
			Point stairPoint = potentialPoints [randomPointLocation];
			while (potentialPoints.Count > 0) {
				if (randomPointLocation != -1) {
					chosenPoints.Add (potentialPoints [randomPointLocation]);
					potentialPoints.RemoveAt (randomPointLocation);
				}
				//Add to the chosen points
				List<int> validSpots = new List<int> ();
				for (int i = 0; i < potentialPoints.Count; i++) {
					Vector2 difference = chosenPoints [chosenPoints.Count - 1].ToVector2 () - potentialPoints [i].ToVector2 ();
					// Under 2.2 allows only points exactly 2 apart on one axis; diagonals, at
					// about 2.83, are excluded.
					if (difference.Length () < 2.2f) {
						validSpots.Add (i);
					}
				}
				if (validSpots.Count > 0) {
					randomPointLocation = validSpots [random.Next (validSpots.Count)];
					//have to make corridor to connect
					if (chosenPoints [chosenPoints.Count - 1].X < potentialPoints [randomPointLocation].X) {
						// Opens the wall cell between the last chosen point and the new one, on
						// the side facing it.
						tiles [potentialPoints [randomPointLocation].X - 1, potentialPoints [randomPointLocation].Y] = 0;
					} else if (chosenPoints [chosenPoints.Count - 1].X > potentialPoints [randomPointLocation].X) {
						tiles [potentialPoints [randomPointLocation].X + 1, potentialPoints [randomPointLocation].Y] = 0;
					} else if (chosenPoints [chosenPoints.Count - 1].Y < potentialPoints [randomPointLocation].Y) {
						tiles [potentialPoints [randomPointLocation].X, potentialPoints [randomPointLocation].Y - 1] = 0;
					} else if (chosenPoints [chosenPoints.Count - 1].Y > potentialPoints [randomPointLocation].Y) {
						tiles [potentialPoints [randomPointLocation].X, potentialPoints [randomPointLocation].Y + 1] = 0;
					}
				} else {
					//Sometimes a group just doesn't link up, meaning 2 gorups of points are apart by too far a distance,
					//we then go back one step in the chosen points and start there.
					randomPointLocation = -1;
					chosenPoints.RemoveAt (chosenPoints.Count - 1);
				}
			}
			tiles [stairPoint.X, stairPoint.Y] = 6;


			//Check pathing and put in all points that are accessible without blockade
			int[,] pathable = new int[16,12];
			for (int i = 0; i < 16; i++) {
				for (int j = 0; j < 12; j++) {
					if (tiles [i, j] != 3 && tiles[i,j]!=5) {
						pathable [i, j] = -1;
					} else {
						pathable [i, j] = 999;
					}
				}
			}
			pathfind (pathable, stairPoint.X, stairPoint.Y, 80);
			// As on normal floors, the player starts at the farthest reachable cell from the
			// stairs.
			int lowestPathable = 998;
			Point startingPoint = new Point (1, 1);
			for (int i = 0; i < 16; i++) {
				for (int j = 0; j < 12; j++) {
					if (pathable [i, j] != -1) {
						if (pathable [i, j] < lowestPathable) {
							lowestPathable = pathable [i, j];
							startingPoint = new Point (i, j);
						}
					}
				}
			}
			player = new Player (startingPoint);
			enemies = new List<Enemy> ();


			//Spawn the Wraiths
			//create a light set
			light = new int[80, 60];
			for (int x = 0; x < 80; x++) {
				for (int y = 0; y < 60; y++) {
					light [x, y] = 0;
				}
			}
			torches = new List<Point> ();
			//A list to keep track of the enemies in this game, then update them accordingly in the main game loop  
			bossManager = new WraithBossManager();

			for (int i = 2; i < 13; i++) {
				for (int j = 2; j < 9; j++) {
					Vector2 difference = player.OldPosition.ToVector2 () - new Vector2 (i, j);
					// Only walls more than 2 away from the player become floor under a Wraith,
					// each with a chance of 8 in 10.
					if (difference.Length () > 2.0f && tiles [i, j] == 3 && random.Next(10)<8) {
						tiles [i, j] = 0;
						BossWraith e = new BossWraith (new Point (i, j));
						enemies.Add (e);
						((WraithBossManager)bossManager).bossWraiths.Add (e);
					}
				}
			}
		}

		//Use to make map routes in Eye, Spider and Wraith Boss Fight
		//Rather than making a set number of different boss fights, just find accessible areas and randomly create the map there.
		private void pathfind(int[,] tiles, int x, int y, int val){
			if (val > 0 && tiles [x, y] < val) {
				tiles [x, y] = val;
				pathfind (tiles, x - 1, y, val - 1);
				pathfind (tiles, x + 1, y, val - 1);
				pathfind (tiles, x, y - 1, val - 1);
				pathfind (tiles, x, y + 1, val - 1);
			}
		}
	}
}
