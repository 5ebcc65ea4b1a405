/*
 * Runs one dungeon floor on a 16 by 12 grid of 30 pixel tiles. LoadData reads a title, twelve rows
 * of tile codes and then keyword lines that place the player, checkpoints, enemies and boss
 * groups; LoadContent then loads textures and render targets for what was read. Each frame, Update
 * moves the player and the enemies in alternating turns and rebuilds a light grid with
 * raycastLevel cells per tile on each axis. It builds that grid by casting rays from several light
 * sources and then dimming around dark hearts. Draw turns the grid into a blurred shadow laid over
 * the tiles and sprites.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace DarkHeartDungeon
{
	public class BasicFloor : Floor
	{
		protected virtual bool PlayerInvincible
		{
			get
			{
				return false;
			}
		}
		/// <summary>
		/// First line of the level file, drawn by DrawTitleContent.
		/// </summary>
		protected string title;
		/// <summary>
		/// Per-tile floor image row from 0 to 5, picked at random on each load; Draw multiplies it
		/// by 30 to find the source rectangle in floortileset.
		/// </summary>
		protected int[,] floor;
		/// <summary>
		/// Tile codes from the level file, indexed [x, y]; CastLight, Draw, FloorComplete and the
		/// entity updates all read these codes.
		/// </summary>
		protected int[,] tiles;
		/// <summary>
		/// Light strength per cell, indexed [x, y], with raycastLevel cells per tile on each axis;
		/// 80 by 60 holds 16 by 12 tiles only for a raycastLevel of at most 5.
		/// </summary>
		protected int[,] light;
		private Texture2D shadowTexture;
		protected SpriteFont bigFont;
		protected SpriteFont gameFont;
		protected Player player;
		/// <summary>
		/// Update drops an entry only once it is dead and its displayed health has run out, so
		/// dying enemies stay drawn for a while.
		/// </summary>
		protected List<Enemy> enemies;
		/// <summary>
		/// Tile positions of torches dropped by the player; ManageLight casts each one as a light
		/// source.
		/// </summary>
		protected List<Point> torches;
		private Texture2D torchTexture;
		/// <summary>
		/// Ping-pong counter from 0 to 19, stepped once per Draw; divided by 5 it picks one of four
		/// torch frames.
		/// </summary>
		private int torchAnimation;
		private int torchAnimationDirection = 1;
		/// <summary>
		/// Phase in radians of the sine flicker added to every light source, kept within 0 to 2π.
		/// </summary>
		private float lightFlicker;
		/// <summary>
		/// Strength of the player's light, eased toward a health-based target by Update or
		/// UpdateLight; turns only run while it is above 50.
		/// </summary>
		private int playerLight;
		/// <summary>
		/// Static and shared by every floor; BindGraphicsDevice must set it before LoadContent
		/// creates the render targets.
		/// </summary>
		private static GraphicsDevice graphicsDevice;
		private RenderTarget2D shadowmap;
		private RenderTarget2D intermediary;
		private Effect shadowblur;
		/// <summary>
		/// Recomputed from settings as 2 × RayCastLevel + 1, so it is odd; only 1, 3 and 5 fit the
		/// light array.
		/// </summary>
		protected int raycastLevel = 5;
		/// <summary>
		/// False until the first Update after construction or ReloadLevel, which then calls
		/// player.Load once.
		/// </summary>
		private bool loaded;
		/// <summary>
		/// Goes false when the player's move finishes and back to true once every enemy reports its
		/// move done.
		/// </summary>
		private bool playerTurn = true;
		/// <summary>
		/// Set by a boss keyword in the level file; Update clears it, awarding one item key, once
		/// it reports inactive.
		/// </summary>
		protected BossManager bossManager;
		protected Random random;
		/// <summary>
		/// Only allocates grids and lists; tile data, the player, the enemies and the light array
		/// all come from LoadData.
		/// </summary>
		public BasicFloor(string name) : base(name)
		{
			this.floor = new int[16, 12];
			this.tiles = new int[16, 12];
			this.raycastLevel = SettingsData.RayCastLevel * 2 + 1;
			this.random = new Random();
			this.torches = new List<Point>();
		}
		/// <summary>
		/// Tiles, player and enemies are rebuilt from the file, so both flags are cleared: Update
		/// calls player.Load again, and ContentLoaded reports false until LoadContent has run for
		/// the new objects.
		/// </summary>
		public override void ReloadLevel()
		{
			this.LoadData();
			this.loaded = false;
			this.contentLoaded = false;
		}
		/// <summary>
		/// The header is one line, the title; LoadData calls this first, so an override that reads
		/// more lines moves where the tile rows start.
		/// </summary>
		protected override void LoadHeader(StreamReader stream)
		{
			this.title = stream.ReadLine();
		}
		/// <summary>
		/// Reads the file in order: header, 12 rows of 16 space-separated codes, then one keyword
		/// line per entity. The eyeboss, spiderboss, batboss, skeletonboss and wraithboss keywords
		/// treat every remaining line as boss coordinates, so they must come last; heartboss uses
		/// fixed tiles and reads nothing more.
		/// </summary>
		protected override void LoadData()
		{
			using (StreamReader streamReader = new StreamReader(TitleContainer.OpenStream(base.fileName)))
			{
				this.LoadHeader(streamReader);
				// chestCount counts code-5 tiles on higher difficulty; chestCandidates collects
				// code-8 tiles, one of which may later become code 5.
				int chestCount = 0;
				List<Point> chestCandidates = new List<Point>();
				for (int i = 0; i < 12; i++)
				{
					string[] row = streamReader.ReadLine().Split(' ');
					for (int j = 0; j < 16; j++)
					{
						this.floor[j, i] = this.random.Next(6);
						// Below difficulty 2, code 8 becomes code 3 and is kept as a candidate;
						// every other code is copied as read.
						if (SaveData.Difficulty < 2)
						{
							int code = int.Parse(row[j]);
							if (code == 8)
							{
								this.tiles[j, i] = 3;
								chestCandidates.Add(new Point(j, i));
							}
							else
							{
								this.tiles[j, i] = code;
							}
						}
						else if (int.Parse(row[j]) == 5)
						{
							// From difficulty 2 up, code-5 tiles alternate in reading order: with
							// three of them, chestCount runs 1, 2, 3 and they end as 5, 3, 5.
							chestCount++;
							if (chestCount % 2 == 0)
							{
								this.tiles[j, i] = 3;
							}
							else
							{
								this.tiles[j, i] = 5;
							}
						}
						else
						{
							// All codes other than 5 get the same handling as on the lower
							// difficulties.
							int code = int.Parse(row[j]);
							if (code == 8)
							{
								this.tiles[j, i] = 3;
								chestCandidates.Add(new Point(j, i));
							}
							else
							{
								this.tiles[j, i] = code;
							}
						}
					}
				}
				// One random candidate becomes code 5 only when there are two or more; a single
				// candidate stays code 3.
				if (chestCandidates.Count >= 2)
				{
					Point chest = chestCandidates[this.random.Next(chestCandidates.Count)];
					this.tiles[chest.X, chest.Y] = 5;
				}
				this.enemies = new List<Enemy>();
				// Each remaining line is a keyword followed by its arguments, with x and y as tile
				// coordinates; an unknown keyword is skipped.
				while (!streamReader.EndOfStream)
				{
					string[] words = streamReader.ReadLine().Split(' ');
					if (words[0] == "player")
					{
						this.player = new Player(new Point(int.Parse(words[1]), int.Parse(words[2])));
					}
					else if (words[0] == "checkpoint")
					{
						// this.player must already be set, so a player line has to come earlier in
						// the file.
						this.player.AddCheckpoint(new Point(int.Parse(words[1]), int.Parse(words[2])));
					}
					else if (words[0] == "useanycheckpoint")
					{
						this.player.UseAnyCheckpoint = true;
					}
					else if (words[0] == "eye")
					{
						this.enemies.Add(new Eye(new Point(int.Parse(words[1]), int.Parse(words[2]))));
					}
					else if (words[0] == "eyeup")
					{
						// EyeStuck gets a direction number: 1 for eyeup and 4 for eyeright.
						this.enemies.Add(new EyeStuck(new Point(int.Parse(words[1]), int.Parse(words[2])), 1));
					}
					else if (words[0] == "eyeright")
					{
						this.enemies.Add(new EyeStuck(new Point(int.Parse(words[1]), int.Parse(words[2])), 4));
					}
					else if (words[0] == "eyeboss")
					{
						this.bossManager = new EyeBossManager();
						// Every line left in the file is an x y pair for another boss eye, added
						// both as an enemy and to the manager.
						while (!streamReader.EndOfStream)
						{
							string[] coordinates = streamReader.ReadLine().Split(' ');
							BossEye bossEye = new BossEye(new Point(int.Parse(coordinates[0]), int.Parse(coordinates[1])));
							this.enemies.Add(bossEye);
							((EyeBossManager)this.bossManager).bossEyes.Add(bossEye);
						}
					}
					else if (words[0] == "spider")
					{
						this.enemies.Add(new Spider(new Point(int.Parse(words[1]), int.Parse(words[2]))));
					}
					else if (words[0] == "spiderboss")
					{
						this.bossManager = new SpiderBossManager();
						while (!streamReader.EndOfStream)
						{
							string[] coordinates = streamReader.ReadLine().Split(' ');
							BossSpider bossSpider = new BossSpider(new Point(int.Parse(coordinates[0]), int.Parse(coordinates[1])));
							this.enemies.Add(bossSpider);
							((SpiderBossManager)this.bossManager).bossSpiders.Add(bossSpider);
						}
					}
					else if (words[0] == "bat")
					{
						// Only the first character of the fourth word is passed to Bat.
						this.enemies.Add(new Bat(new Point(int.Parse(words[1]), int.Parse(words[2])), words[3][0]));
					}
					else if (words[0] == "batboss")
					{
						this.bossManager = new BatBossManager();
						while (!streamReader.EndOfStream)
						{
							string[] coordinates = streamReader.ReadLine().Split(' ');
							// Boss bat lines carry a third field; only its first character is
							// passed on, as with the bat keyword.
							BossBat bossBat = new BossBat(new Point(int.Parse(coordinates[0]), int.Parse(coordinates[1])), coordinates[2][0]);
							this.enemies.Add(bossBat);
							((BatBossManager)this.bossManager).bossBats.Add(bossBat);
						}
					}
					else if (words[0] == "skeleton")
					{
						this.enemies.Add(new Skeleton(new Point(int.Parse(words[1]), int.Parse(words[2]))));
					}
					else if (words[0] == "skeletonboss")
					{
						this.bossManager = new SkeletonBossManager();
						while (!streamReader.EndOfStream)
						{
							string[] coordinates = streamReader.ReadLine().Split(' ');
							BossSkeletonTotem bossSkeletonTotem = new BossSkeletonTotem(new Point(int.Parse(coordinates[0]), int.Parse(coordinates[1])));
							this.enemies.Add(bossSkeletonTotem);
							((SkeletonBossManager)this.bossManager).bossSkeletonTotems.Add(bossSkeletonTotem);
						}
					}
					else if (words[0] == "wraith")
					{
						this.enemies.Add(new Wraith(new Point(int.Parse(words[1]), int.Parse(words[2]))));
					}
					else if (words[0] == "wraithboss")
					{
						this.bossManager = new WraithBossManager();
						while (!streamReader.EndOfStream)
						{
							string[] coordinates = streamReader.ReadLine().Split(' ');
							BossWraith bossWraith = new BossWraith(new Point(int.Parse(coordinates[0]), int.Parse(coordinates[1])));
							this.enemies.Add(bossWraith);
							((WraithBossManager)this.bossManager).bossWraiths.Add(bossWraith);
						}
					}
					else if (words[0] == "heart")
					{
						this.enemies.Add(new DarkHeart(new Point(int.Parse(words[1]), int.Parse(words[2]))));
					}
					else if (words[0] == "heartboss")
					{
						this.bossManager = new DarkHeartBossManager();
						// The leader and 18 followers use fixed tiles, not file coordinates, and
						// go into the enemy list and bossHearts in the same order.
						DarkHeartBossLeader darkHeartBossLeader = new DarkHeartBossLeader(new Point(4, 7));
						this.enemies.Add(darkHeartBossLeader);
						((DarkHeartBossManager)this.bossManager).bossHearts.Add(darkHeartBossLeader);
						DarkHeartBossFollower darkHeartBossFollower = new DarkHeartBossFollower(new Point(4, 8));
						this.enemies.Add(darkHeartBossFollower);
						((DarkHeartBossManager)this.bossManager).bossHearts.Add(darkHeartBossFollower);
						DarkHeartBossFollower darkHeartBossFollower2 = new DarkHeartBossFollower(new Point(4, 9));
						this.enemies.Add(darkHeartBossFollower2);
						((DarkHeartBossManager)this.bossManager).bossHearts.Add(darkHeartBossFollower2);
						DarkHeartBossFollower darkHeartBossFollower3 = new DarkHeartBossFollower(new Point(5, 9));
						this.enemies.Add(darkHeartBossFollower3);
						((DarkHeartBossManager)this.bossManager).bossHearts.Add(darkHeartBossFollower3);
						DarkHeartBossFollower darkHeartBossFollower4 = new DarkHeartBossFollower(new Point(6, 9));
						this.enemies.Add(darkHeartBossFollower4);
						((DarkHeartBossManager)this.bossManager).bossHearts.Add(darkHeartBossFollower4);
						DarkHeartBossFollower darkHeartBossFollower5 = new DarkHeartBossFollower(new Point(7, 9));
						this.enemies.Add(darkHeartBossFollower5);
						((DarkHeartBossManager)this.bossManager).bossHearts.Add(darkHeartBossFollower5);
						DarkHeartBossFollower darkHeartBossFollower6 = new DarkHeartBossFollower(new Point(8, 9));
						this.enemies.Add(darkHeartBossFollower6);
						((DarkHeartBossManager)this.bossManager).bossHearts.Add(darkHeartBossFollower6);
						DarkHeartBossFollower darkHeartBossFollower7 = new DarkHeartBossFollower(new Point(9, 9));
						this.enemies.Add(darkHeartBossFollower7);
						((DarkHeartBossManager)this.bossManager).bossHearts.Add(darkHeartBossFollower7);
						DarkHeartBossFollower darkHeartBossFollower8 = new DarkHeartBossFollower(new Point(10, 9));
						this.enemies.Add(darkHeartBossFollower8);
						((DarkHeartBossManager)this.bossManager).bossHearts.Add(darkHeartBossFollower8);
						DarkHeartBossFollower darkHeartBossFollower9 = new DarkHeartBossFollower(new Point(11, 9));
						this.enemies.Add(darkHeartBossFollower9);
						((DarkHeartBossManager)this.bossManager).bossHearts.Add(darkHeartBossFollower9);
						DarkHeartBossFollower darkHeartBossFollower10 = new DarkHeartBossFollower(new Point(12, 9));
						this.enemies.Add(darkHeartBossFollower10);
						((DarkHeartBossManager)this.bossManager).bossHearts.Add(darkHeartBossFollower10);
						DarkHeartBossFollower darkHeartBossFollower11 = new DarkHeartBossFollower(new Point(12, 8));
						this.enemies.Add(darkHeartBossFollower11);
						((DarkHeartBossManager)this.bossManager).bossHearts.Add(darkHeartBossFollower11);
						DarkHeartBossFollower darkHeartBossFollower12 = new DarkHeartBossFollower(new Point(12, 7));
						this.enemies.Add(darkHeartBossFollower12);
						((DarkHeartBossManager)this.bossManager).bossHearts.Add(darkHeartBossFollower12);
						DarkHeartBossFollower darkHeartBossFollower13 = new DarkHeartBossFollower(new Point(13, 7));
						this.enemies.Add(darkHeartBossFollower13);
						((DarkHeartBossManager)this.bossManager).bossHearts.Add(darkHeartBossFollower13);
						DarkHeartBossFollower darkHeartBossFollower14 = new DarkHeartBossFollower(new Point(14, 7));
						this.enemies.Add(darkHeartBossFollower14);
						((DarkHeartBossManager)this.bossManager).bossHearts.Add(darkHeartBossFollower14);
						DarkHeartBossFollower darkHeartBossFollower15 = new DarkHeartBossFollower(new Point(14, 6));
						this.enemies.Add(darkHeartBossFollower15);
						((DarkHeartBossManager)this.bossManager).bossHearts.Add(darkHeartBossFollower15);
						DarkHeartBossFollower darkHeartBossFollower16 = new DarkHeartBossFollower(new Point(14, 5));
						this.enemies.Add(darkHeartBossFollower16);
						((DarkHeartBossManager)this.bossManager).bossHearts.Add(darkHeartBossFollower16);
						DarkHeartBossFollower darkHeartBossFollower17 = new DarkHeartBossFollower(new Point(13, 5));
						this.enemies.Add(darkHeartBossFollower17);
						((DarkHeartBossManager)this.bossManager).bossHearts.Add(darkHeartBossFollower17);
						DarkHeartBossFollower darkHeartBossFollower18 = new DarkHeartBossFollower(new Point(12, 5));
						this.enemies.Add(darkHeartBossFollower18);
						((DarkHeartBossManager)this.bossManager).bossHearts.Add(darkHeartBossFollower18);
					}
				}
			}
			// 80 by 60 covers 16 by 12 tiles at raycastLevel 5; the loop clears only the part used
			// at the current level.
			this.light = new int[80, 60];
			for (int k = 0; k < 16 * this.raycastLevel; k++)
			{
				for (int l = 0; l < 12 * this.raycastLevel; l++)
				{
					this.light[k, l] = 0;
				}
			}
			// Torches dropped on an earlier run of this floor are discarded.
			this.torches = new List<Point>();
		}
		private bool contentLoaded;
		public override bool ContentLoaded
		{
			get
			{
				return this.contentLoaded;
			}
		}
		private Texture2D tileset;
		private Texture2D floortileset;
		/// <summary>
		/// Must run after LoadData, because it loads content for the player and enemies read there,
		/// and after BindGraphicsDevice, because the render targets use the shared device.
		/// </summary>
		public override void LoadContent(ContentManager content)
		{
			this.tileset = content.Load<Texture2D>("tileset");
			this.floortileset = content.Load<Texture2D>("floortileset");
			this.shadowTexture = content.Load<Texture2D>("Shadow");
			this.bigFont = content.Load<SpriteFont>("Interface/BigFont");
			this.gameFont = content.Load<SpriteFont>("Interface/GameFont");
			this.torchTexture = content.Load<Texture2D>("Entities/Torch");
			this.player.LoadContent(content);
			foreach (Enemy enemy in this.enemies)
			{
				enemy.LoadContent(content);
			}
			// 480 by 360 is the 16 by 12 grid at 30 pixels. Both targets hold the unscaled shadow
			// image, and scaleMatrix doubles it on screen.
			// ReloadLevel makes this run again, so the targets of the last load are released.
			this.shadowmap?.Dispose();
			this.intermediary?.Dispose();
			this.shadowmap = new RenderTarget2D(BasicFloor.graphicsDevice, 480, 360);
			this.intermediary = new RenderTarget2D(BasicFloor.graphicsDevice, 480, 360);
			this.shadowblur = content.Load<Effect>("shadowblur");
			this.contentLoaded = true;
		}
		/// <summary>
		/// Because the device is static, binding it once serves every floor created afterwards.
		/// </summary>
		public static void BindGraphicsDevice(GraphicsDevice currentGraphicsDevice)
		{
			BasicFloor.graphicsDevice = currentGraphicsDevice;
		}
		/// <summary>
		/// Eases the player's light and advances the flicker without running any turns, then
		/// rebuilds the light grid. With q = DisplayHealth * MaximumHealth / 4, the target here is
		/// 280 + 4q, where Update uses 220 + 5q; for q = 3 that gives 292 against 235.
		/// </summary>
		public override void UpdateLight()
		{
			this.raycastLevel = SettingsData.RayCastLevel * 2 + 1;
			// While alive and below the target, the light grows by 2; otherwise it shrinks by 8
			// above 600, or by 2 down to 0. At the target it alternates between falling and rising
			// by 2 and so hovers there; once the player dies it fades to 0.
			if (this.playerLight < 280 + this.player.DisplayHealth * this.player.MaximumHealth / 4 * 4 + ((this.player.DoubleDamageDuration > 0) ? 20 : 0) && this.player.Alive)
			{
				this.playerLight += 2;
			}
			else if (this.playerLight > 600)
			{
				this.playerLight -= 8;
			}
			else if (this.playerLight > 0)
			{
				this.playerLight -= 2;
			}
			// At 0.36 radians per call, one flicker cycle takes about 17.5 calls; the wrap stops
			// the float from growing without bound.
			this.lightFlicker += 0.36f;
			if (this.lightFlicker > Math.PI * 2)
			{
				this.lightFlicker -= MathHelper.TwoPi;
			}
			this.ManageLight();
		}
		private bool beginEnemyTurn;
		/// <summary>
		/// One frame of play: load the player once, ease the light, record dropped torches and run
		/// the per-frame updates. It then advances whichever side holds the turn, or resurrects a
		/// dead player, and rebuilds the light grid last.
		/// </summary>
		public override void Update()
		{
			if (!this.loaded)
			{
				this.player.Load();
				this.loaded = true;
			}
			this.raycastLevel = SettingsData.RayCastLevel * 2 + 1;
			if (this.playerLight < 220 + this.player.DisplayHealth * this.player.MaximumHealth / 4 * 5 + ((this.player.DoubleDamageDuration > 0) ? 20 : 0) && this.player.Alive)
			{
				this.playerLight += 2;
			}
			else if (this.playerLight > 600)
			{
				this.playerLight -= 8;
			}
			else if (this.playerLight > 0)
			{
				this.playerLight -= 2;
			}
			this.lightFlicker += 0.36f;
			if (this.lightFlicker > Math.PI * 2)
			{
				this.lightFlicker -= MathHelper.TwoPi;
			}
			// The torch goes on OldPosition, the tile the player stood on, in the frame
			// DroppedTorch reports it.
			if (this.player.DroppedTorch)
			{
				this.torches.Add(this.player.OldPosition);
			}
			Entity.UpdateSharedContent();
			Point position = ControlHelper.Position;
			// ConstantUpdate runs every frame for both sides whatever the turn; i-- keeps the loop
			// from skipping the entry that slides into a removed slot.
			for (int i = 0; i < this.enemies.Count; i++)
			{
				if (this.enemies[i].Alive || this.enemies[i].DisplayHealth > 0)
				{
					this.enemies[i].ConstantUpdate(this.player, this.enemies, this.tiles, this.light, position);
				}
				else
				{
					this.enemies.RemoveAt(i--);
				}
			}
			this.player.ConstantUpdate(this.player, this.enemies, this.tiles, this.light, position);
			if (this.player.Alive)
			{
				this.player.GetTorches(this.torches);
				// After a resurrection sets the light to 0, it takes about 26 frames at +2 per
				// frame before turns resume.
				if (this.playerLight > 50)
				{
					// Once the boss reports inactive it is released and one item key is awarded;
					// the null check stops the key from being granted twice.
					if (this.bossManager != null && !this.bossManager.Active)
					{
						this.bossManager = null;
						this.player.ItemKeys++;
					}
					if (this.bossManager != null)
					{
						this.bossManager.Update();
					}
					if (this.playerTurn)
					{
						// player.Update returns true when the move finishes; past three quarters
						// of the move the next input is queued, so the following move can start
						// without a gap.
						bool playerMoveDone = this.player.Update(this.player, this.enemies, this.tiles);
						if (this.player.MoveProgress > 0.75f)
						{
							this.player.QueueNextMove();
						}
						if (playerMoveDone)
						{
							this.player.ResetMoveDirection();
							this.playerTurn = false;
							// Enemies killed during the player's move get Death here, before the
							// enemy turn; they leave the list at the end of that turn or once
							// their displayed health runs out.
							for (int j = this.enemies.Count - 1; j >= 0; j--)
							{
								if (!this.enemies[j].Alive)
								{
									this.enemies[j].Death();
								}
							}
							this.player.DoubleDamageTick();
							this.beginEnemyTurn = true;
						}
					}
					else
					{
						bool enemyMovesDone = true;
						this.player.QueueNextMove();
						// Skeleton distances are computed once at the start of each enemy turn,
						// not every frame.
						if (this.beginEnemyTurn && this.enemies.Count > 0)
						{
							Skeleton.CalculateDistanceForSkeletons(this.player, this.enemies);
							this.beginEnemyTurn = false;
						}
						// While the player is invisible no enemy moves and enemyMovesDone stays
						// true, so the turn goes straight back to the player after one
						// invisibility tick.
						if (!this.player.Invisible)
						{
							for (int k = 0; k < this.enemies.Count; k++)
							{
								// &= does not short-circuit, so every enemy's Update still runs
								// each frame, even after one reports it is unfinished.
								enemyMovesDone &= this.enemies[k].Update(this.player, this.enemies, this.tiles);
							}
						}
						else
						{
							this.player.InvisibilityTick();
						}
						if (enemyMovesDone)
						{
							// The loop runs backward so that RemoveAt does not shift entries not
							// yet checked.
							for (int l = this.enemies.Count - 1; l >= 0; l--)
							{
								if (!this.enemies[l].Alive)
								{
									this.enemies.RemoveAt(l);
								}
							}
							foreach (Enemy enemy in this.enemies)
							{
								enemy.ResetMoveDirection();
							}
							this.playerTurn = true;
						}
					}
				}
			}
			else if (this.player.Resurrections > 0)
			{
				// Resetting the light to 0 holds turns back until it climbs past 50 again.
				this.player.Resurrect(this.enemies);
				this.playerLight = 0;
			}
			else
			{
				// With no resurrections left the save is deleted; this branch is reached on every
				// Update while the player stays dead.
				SaveData.Delete();
			}
			this.ManageLight();
		}
		/// <summary>
		/// Clears the grid, casts each light source on its own task and waits for all of them
		/// before applying dark hearts. Darken must come after the waits because it subtracts from
		/// cells that the tasks may still be raising.
		/// </summary>
		public void ManageLight()
		{
			for (int i = 0; i < 16 * this.raycastLevel; i++)
			{
				for (int j = 0; j < 12 * this.raycastLevel; j++)
				{
					if (this.light[i, j] > 0)
					{
						this.light[i, j] = 0;
					}
				}
			}
			// Adding 15, half of a 30 pixel tile, centres each source on its tile.
			Task playerLightTask = Task.Factory.StartNew(delegate
			{
				this.CastLight(this.player.Position + new Vector2(15f, 15f), this.playerLight + (float)(8.0 * Math.Sin(this.lightFlicker)));
			});
			// The starting point glows like the player, but with its strength capped at 175.
			Task startLightTask = Task.Factory.StartNew(delegate
			{
				this.CastLight(this.player.StartingPoint.ToVector2() * 30f + new Vector2(15f, 15f), Math.Min(this.playerLight, 175f) + (float)(8.0 * Math.Sin(this.lightFlicker)));
			});
			List<Task> spiderLightTasks = new List<Task>();
			for (int k = 0; k < this.enemies.Count; k++)
			{
				// Only boss spiders that are not vulnerable give off light, capped at 170.
				if (this.enemies[k] is BossSpider && !((BossSpider)this.enemies[k]).vulnerable)
				{
					// Copied into a local so each task reads its own index; without it the lambda
					// would capture the shared loop variable k.
					int spiderIndex = k;
					spiderLightTasks.Add(Task.Factory.StartNew(delegate
					{
						// The flicker phase is offset by a third of a turn, using spiderIndex % 3,
						// so neighbouring lights do not pulse together.
						this.CastLight(this.enemies[spiderIndex].Position + new Vector2(15f, 15f), Math.Min(this.playerLight, 170f) + (float)(8.0 * Math.Sin(this.lightFlicker + spiderIndex % 3.0 * Math.PI * 2.0 / 3.0)));
					}));
				}
			}
			List<Task> torchLightTasks = new List<Task>();
			for (int l = 0; l < this.torches.Count; l++)
			{
				// Same local-copy pattern; torches cap at 295 and shift their phase by (torchIndex
				// + 1) % 3 thirds of a turn.
				int torchIndex = l;
				torchLightTasks.Add(Task.Factory.StartNew(delegate
				{
					this.CastLight(this.torches[torchIndex].ToVector2() * 30f + new Vector2(15f, 15f), Math.Min(this.playerLight, 295f) + (float)(8.0 * Math.Sin(this.lightFlicker + (torchIndex + 1.0) % 3.0 * Math.PI * 2.0 / 3.0)));
				}));
			}
			playerLightTask.Wait();
			startLightTask.Wait();
			for (int m = 0; m < spiderLightTasks.Count; m++)
			{
				spiderLightTasks[m].Wait();
			}
			for (int n = 0; n < torchLightTasks.Count; n++)
			{
				torchLightTasks[n].Wait();
			}
			for (int i = 0; i < this.enemies.Count; i++)
			{
				if (this.enemies[i] is DarkHeart)
				{
					// Double damage cuts each dark heart's darkening by 80.
					this.Darken(this.enemies[i].Position + new Vector2(15f, 15f), ((DarkHeart)this.enemies[i]).DarkeningAmount - ((this.player.DoubleDamageDuration > 0) ? 80 : 0));
				}
				// With more than 8 enemies this extra step skips every other entry, so with 10
				// enemies only indexes 0, 2, 4, 6 and 8 are checked.
				if (this.enemies.Count > 8)
				{
					i++;
				}
			}
		}
		/// <summary>
		/// Sends 64 × raycastLevel rays evenly round the circle, each stepping 18 / raycastLevel
		/// pixels. At level 5 that is 320 rays about 1.1° apart, stepping 3.6 pixels through 6
		/// pixel cells.
		/// </summary>
		public void CastLight(Vector2 center, float strength)
		{
			for (int i = 0; i < 64 * this.raycastLevel; i++)
			{
				Vector2 step = new Vector2(0f, 18f / this.raycastLevel);
				// i * 2 is an int product that is then divided as a float, so ray i points at
				// angle 2π·i / (64 · raycastLevel).
				Matrix rotation = Matrix.CreateRotationZ(MathHelper.Pi * (i * 2 / 64f / this.raycastLevel));
				step = Vector2.Transform(step, rotation);
				this.CastLight(center, step, strength);
			}
		}
		/// <summary>
		/// Walks one ray, one step per call. It writes the strength into the cell under center,
		/// then recurses to the next point with a weaker light, until the strength falls below 20
		/// or the ray leaves the grid.
		/// </summary>
		public void CastLight(Vector2 center, Vector2 direction, float strength)
		{
			if (strength < 20f)
			{
				return;
			}
			// Pixel to cell: at level 5, x = 100 gives 100 / 30 × 5 ≈ 16.7, so cell 16, inside
			// tile 3.
			int cellX = (int)(center.X / 30f * this.raycastLevel);
			int cellY = (int)(center.Y / 30f * this.raycastLevel);
			// Each cell keeps the brightest ray that reaches it, so overlapping sources do not add
			// together. Sources are cast in parallel, so the check and the write are one step.
			lock (this.light)
			{
				if (this.light[cellX, cellY] < strength)
				{
					this.light[cellX, cellY] = (int)strength;
				}
			}
			Vector2 next = center + direction;
			// The next point is checked by its tile: a negative position, or one past tile column
			// 15 or row 11, ends the ray.
			if (next.X < 0f || next.Y < 0f || (int)(next.X / 30f) * this.raycastLevel > 16 * this.raycastLevel - 1 || (int)(next.Y / 30f) * this.raycastLevel > 12 * this.raycastLevel - 1)
			{
				return;
			}
			int tile = this.tiles[(int)(next.X / 30f), (int)(next.Y / 30f)];
			// The loss per step depends on the tile at the next point. With steps of 18 /
			// raycastLevel pixels, the loss per 30 pixel tile is the same at every level: about
			// 108 for codes below 2 and code 6, 175 for codes 4 and 5, and 350 for all others. A
			// torch at 295 therefore crosses about 2.5 tiles of code 0 before it drops below 20.
			if (tile < 2 || tile == 6)
			{
				this.CastLight(next, direction, strength - 65f / this.raycastLevel);
				return;
			}
			if (tile != 5 && tile != 4)
			{
				this.CastLight(next, direction, strength - 210f / this.raycastLevel);
				return;
			}
			this.CastLight(next, direction, strength - 105f / this.raycastLevel);
		}
		/// <summary>
		/// Subtracts from every cell the strength minus 110 per tile of distance, and clamps the
		/// result at 0. With strength 300, a cell 2 tiles away loses 80, and cells beyond about 2.7
		/// tiles are untouched.
		/// </summary>
		public void Darken(Vector2 center, int strength)
		{
			for (int i = 0; i < 16 * this.raycastLevel; i++)
			{
				for (int j = 0; j < 12 * this.raycastLevel; j++)
				{
					int amount = (int)(strength - (center / 30f * this.raycastLevel - new Vector2(i, j)).Length() / this.raycastLevel * 110f);
					if (amount > 0)
					{
						this.light[i, j] -= amount;
						if (this.light[i, j] < 0)
						{
							this.light[i, j] = 0;
						}
					}
				}
			}
		}
		/// <summary>
		/// The floor is done when OldPosition is on a code-6 tile; only then are health and item
		/// counts copied into SaveData.
		/// </summary>
		public override bool FloorComplete()
		{
			if (this.tiles[this.player.OldPosition.X, this.player.OldPosition.Y] != 6)
			{
				return false;
			}
			SaveData.Health = this.player.Health;
			SaveData.HealthPotions = this.player.HealthPotions;
			SaveData.Daggers = this.player.Daggers;
			SaveData.InvisibilityPotions = this.player.InvisibilityPotions;
			SaveData.Torches = this.player.Torches;
			SaveData.Resurrections = this.player.Resurrections;
			return true;
		}
		/// <summary>
		/// Stays false while a resurrection remains, because Update resurrects the player instead.
		/// </summary>
		public override bool GameOver()
		{
			return !this.player.Alive && this.player.Resurrections <= 0;
		}
		/// <summary>
		/// The scene is built at 480 by 360 and doubled on screen.
		/// </summary>
		private Matrix scaleMatrix = Matrix.CreateScale(2f);
		/// <summary>
		/// Expects the caller's SpriteBatch to be begun, ends it, and leaves a new batch begun for
		/// the caller to end. It draws shadow cells into shadowmap and blurs them into
		/// intermediary. Then, on the screen target, it draws the floor, a row-by-row pass of
		/// sprites and walls, the blurred shadow with a second blur pass, and last the overlays and
		/// title.
		/// </summary>
		public override void Draw(SpriteBatch spriteBatch, int fadeIn)
		{
			spriteBatch.End();
			BasicFloor.graphicsDevice.SetRenderTarget(this.shadowmap);
			BasicFloor.graphicsDevice.Clear(Color.Transparent);
			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.PointClamp, null, null, null, null);
			// Each light cell becomes a square of 30 / raycastLevel pixels (6 at level 5). Alpha
			// is 255 − (light / 255)² × 255, so light 0 is fully dark and light 128 leaves alpha
			// 191; above 140 the cell also takes an orange tint that grows with the light.
			for (int i = 0; i < 16 * this.raycastLevel; i++)
			{
				for (int j = 0; j < 12 * this.raycastLevel; j++)
				{
					float tint = Math.Max(this.light[i, j] - 140, 0) / 255f;
					spriteBatch.Draw(this.shadowTexture, new Rectangle(i * 30 / this.raycastLevel, j * 30 / this.raycastLevel, 30 / this.raycastLevel, 30 / this.raycastLevel), new Color((int)(230f * tint), (int)(160f * tint), 0, Math.Min(255 - (int)(Math.Pow(this.light[i, j] / 255f, 2.0) * 255.0), 255)));
				}
			}
			spriteBatch.End();
			BasicFloor.graphicsDevice.SetRenderTarget(this.intermediary);
			BasicFloor.graphicsDevice.Clear(Color.Transparent);
			spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null, null);
			// This uses pass raycastLevel − 1 here and pass raycastLevel in the final composite,
			// so the effect needs at least raycastLevel + 1 passes.
			this.shadowblur.Techniques[0].Passes[this.raycastLevel - 1].Apply();
			spriteBatch.Draw(this.shadowmap, Vector2.Zero, Color.White);
			spriteBatch.End();
			BasicFloor.graphicsDevice.SetRenderTarget(ScreenRenderTarget2D.Get());
			this.player.DrawFrame(spriteBatch);
			foreach (Enemy enemy in this.enemies)
			{
				enemy.DrawFrame(spriteBatch);
			}
			spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, SamplerState.PointClamp, null, null, null, this.scaleMatrix);
			for (int k = 0; k < 16; k++)
			{
				for (int l = 0; l < 12; l++)
				{
					// The player's starting tile uses floor image row 6 (source y 180) instead of
					// its random row.
					if (this.player.StartingPoint.X != k || this.player.StartingPoint.Y != l)
					{
						spriteBatch.Draw(this.floortileset, new Rectangle(k * 30, l * 30, 30, 30), new Rectangle(0, this.floor[k, l] * 30, 30, 30), Color.White);
					}
					else
					{
						spriteBatch.Draw(this.floortileset, new Rectangle(k * 30, l * 30, 30, 30), new Rectangle(0, 180, 30, 30), Color.White);
					}
				}
			}
			this.torchAnimation += this.torchAnimationDirection;
			if (this.torchAnimation >= 19)
			{
				this.torchAnimationDirection = -1;
			}
			if (this.torchAnimation <= 0)
			{
				this.torchAnimationDirection = 1;
			}
			// Rows are drawn top to bottom. Anything with DrawDepth m − 1 is drawn just before the
			// tiles of row m, so a wall in the row below covers its lower part. Within a row,
			// torches go first, then enemies with zero health, then living enemies, then the
			// player.
			for (int m = 0; m < 12; m++)
			{
				foreach (Point torch in this.torches)
				{
					if (torch.Y == m - 1)
					{
						spriteBatch.Draw(this.torchTexture, new Rectangle(torch.X * 30, torch.Y * 30, 30, 30), new Rectangle(0, 30 * (this.torchAnimation / 5), 30, 30), Color.White);
					}
				}
				foreach (Enemy enemy in this.enemies)
				{
					if (enemy.DrawDepth == m - 1 && enemy.Health == 0)
					{
						enemy.Draw(spriteBatch);
					}
				}
				foreach (Enemy enemy in this.enemies)
				{
					if (enemy.DrawDepth == m - 1 && enemy.Health > 0)
					{
						enemy.Draw(spriteBatch);
					}
				}
				if (this.player.DrawDepth == m - 1)
				{
					this.player.Draw(spriteBatch);
				}
				for (int n = 0; n < 16; n++)
				{
					if (this.tiles[n, m] == 0)
					{
						// Code 0 tiles alternate by checkerboard parity: odd cells use image row
						// 1. Even cells use row 2 when the tiles above and to the left are code 3,
						// row 3 when those below and to the right are, and row 0 otherwise.
						if ((n + m) % 2 == 0)
						{
							if (this.tiles[n, m - 1] == 3 && this.tiles[n - 1, m] == 3)
							{
								spriteBatch.Draw(this.tileset, new Rectangle(n * 30, m * 30, 30, 30), new Rectangle(this.tiles[n, m] * 30, 60, 30, 30), Color.White);
							}
							else if (this.tiles[n, m + 1] == 3 && this.tiles[n + 1, m] == 3)
							{
								spriteBatch.Draw(this.tileset, new Rectangle(n * 30, m * 30, 30, 30), new Rectangle(this.tiles[n, m] * 30, 90, 30, 30), Color.White);
							}
							else
							{
								spriteBatch.Draw(this.tileset, new Rectangle(n * 30, m * 30, 30, 30), new Rectangle(this.tiles[n, m] * 30, 0, 30, 30), Color.White);
							}
						}
						else
						{
							spriteBatch.Draw(this.tileset, new Rectangle(n * 30, m * 30, 30, 30), new Rectangle(this.tiles[n, m] * 30, 30, 30, 30), Color.White);
						}
					}
					else if (this.tiles[n, m] == 3)
					{
						// Code 3 picks one of four image rows, and codes 4 and 5 one of three,
						// from (n + m), so neighbouring tiles vary; the source column is always
						// the code times 30.
						if ((n + m) % 4 == 0)
						{
							spriteBatch.Draw(this.tileset, new Rectangle(n * 30, m * 30, 30, 30), new Rectangle(this.tiles[n, m] * 30, 0, 30, 30), Color.White);
						}
						else if ((n + m) % 4 == 1)
						{
							spriteBatch.Draw(this.tileset, new Rectangle(n * 30, m * 30, 30, 30), new Rectangle(this.tiles[n, m] * 30, 30, 30, 30), Color.White);
						}
						else if ((n + m) % 4 == 2)
						{
							spriteBatch.Draw(this.tileset, new Rectangle(n * 30, m * 30, 30, 30), new Rectangle(this.tiles[n, m] * 30, 60, 30, 30), Color.White);
						}
						else
						{
							spriteBatch.Draw(this.tileset, new Rectangle(n * 30, m * 30, 30, 30), new Rectangle(this.tiles[n, m] * 30, 90, 30, 30), Color.White);
						}
					}
					else if (this.tiles[n, m] == 4 || this.tiles[n, m] == 5)
					{
						if ((n + m) % 3 == 0)
						{
							spriteBatch.Draw(this.tileset, new Rectangle(n * 30, m * 30, 30, 30), new Rectangle(this.tiles[n, m] * 30, 0, 30, 30), Color.White);
						}
						else if ((n + m) % 3 == 1)
						{
							spriteBatch.Draw(this.tileset, new Rectangle(n * 30, m * 30, 30, 30), new Rectangle(this.tiles[n, m] * 30, 30, 30, 30), Color.White);
						}
						else
						{
							spriteBatch.Draw(this.tileset, new Rectangle(n * 30, m * 30, 30, 30), new Rectangle(this.tiles[n, m] * 30, 60, 30, 30), Color.White);
						}
					}
					else
					{
						spriteBatch.Draw(this.tileset, new Rectangle(n * 30, m * 30, 30, 30), new Rectangle(this.tiles[n, m] * 30, 0, 30, 30), Color.White);
					}
					// The grid overlay reuses the tileset cell at (30, 30), drawn in black at
					// alpha 85.
					if (SettingsData.ShowTileGrid)
					{
						spriteBatch.Draw(this.tileset, new Rectangle(n * 30, m * 30, 30, 30), new Rectangle(30, 30, 30, 30), new Color(0, 0, 0, 85));
					}
					// Codes 1, 2, 3 and 7 form one group. When row m has such a tile and the row
					// above does not, the edge piece at (60, 30) is drawn on the row above; only
					// rows 1 to 10 get it.
					int rowAbove = m - 1;
					if (rowAbove > 0 && rowAbove < 11 && (this.tiles[n, rowAbove + 1] == 1 || this.tiles[n, rowAbove + 1] == 2 || this.tiles[n, rowAbove + 1] == 3 || this.tiles[n, rowAbove + 1] == 7) && this.tiles[n, rowAbove] != 1 && this.tiles[n, rowAbove] != 2 && this.tiles[n, rowAbove] != 3 && this.tiles[n, rowAbove] != 7)
					{
						spriteBatch.Draw(this.tileset, new Rectangle(n * 30, rowAbove * 30, 30, 30), new Rectangle(60, 30, 30, 30), Color.White);
					}
					// The side piece at (60, 60) goes on cell n whenever exactly one of it and its
					// right neighbour is in that group; the two checks cover the two cases.
					if (n < 15 && (this.tiles[n + 1, m] == 1 || this.tiles[n + 1, m] == 2 || this.tiles[n + 1, m] == 3 || this.tiles[n + 1, m] == 7) && this.tiles[n, m] != 1 && this.tiles[n, m] != 2 && this.tiles[n, m] != 3 && this.tiles[n, m] != 7)
					{
						spriteBatch.Draw(this.tileset, new Rectangle(n * 30, m * 30, 30, 30), new Rectangle(60, 60, 30, 30), Color.White);
					}
					if (n < 15 && this.tiles[n + 1, m] != 1 && this.tiles[n + 1, m] != 2 && this.tiles[n + 1, m] != 3 && this.tiles[n + 1, m] != 7 && (this.tiles[n, m] == 1 || this.tiles[n, m] == 2 || this.tiles[n, m] == 3 || this.tiles[n, m] == 7))
					{
						spriteBatch.Draw(this.tileset, new Rectangle(n * 30, m * 30, 30, 30), new Rectangle(60, 60, 30, 30), Color.White);
					}
				}
			}
			spriteBatch.End();
			// The second blur pass draws the intermediary at double scale over everything drawn so
			// far.
			spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null, this.scaleMatrix);
			this.shadowblur.Techniques[0].Passes[this.raycastLevel].Apply();
			spriteBatch.Draw(this.intermediary, Vector2.Zero, Color.White);
			spriteBatch.End();
			// Enemy overlays and the player interface go above the shadow so they stay visible in
			// the dark.
			spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, SamplerState.PointClamp, null, null, null, this.scaleMatrix);
			foreach (Enemy enemy in this.enemies)
			{
				enemy.DrawOver(spriteBatch);
			}
			this.player.DrawInterface(spriteBatch);
			spriteBatch.End();
			// Left open for the caller, matching the End at the start of Draw; the title is drawn
			// without scaling.
			spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, SamplerState.PointClamp, null, null, null, null);
			this.DrawTitleContent(spriteBatch, fadeIn);
		}
		/// <summary>
		/// The title slides left as alpha rises: x = 12 + (255 − alpha) / 5 in integer steps, so 63
		/// at alpha 0 and 12 at alpha 255.
		/// </summary>
		public virtual void DrawTitleContent(SpriteBatch spriteBatch, int alpha)
		{
			spriteBatch.DrawString(this.gameFont, this.title, new Vector2(12 + (255 - alpha) / 5, 12f), new Color(255, 255, 255, alpha));
		}
	}
}
