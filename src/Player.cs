/*
 * Drives the player-controlled entity in a turn-based dungeon. It turns keyboard keys, mouse or
 * touch swipes and double-clicks, and a directional pad into moves and item use. It also keeps a
 * consumable inventory with timed effects, handles checkpoints, resurrection and random chest
 * loot, and draws the sprite, pickup popups and the item sidebar. QueueNextMove can store one move
 * as a delegate, which ProcessDecision replays on its next call; otherwise ProcessDecision reads
 * input itself. Both share the swipe state kept by MouseUpdate. LoadContent must run before
 * anything that writes the interfaceGains or interfaceActivations flash counters, because it
 * allocates those arrays.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
#endregion

namespace DarkHeartDungeon
{
    public class Player : Entity
    {
        // Constant //
        private const int activeValue = 240;
        /// <summary>
        /// Smallest drag, in pixels along the main axis, that counts as a swipe.
        /// </summary>
        private const int minimumMouseMotion = 40;
        #region Touch Delegates
        
	  // Delegates //
        private delegate void QueueNextMoveDelegate();
	  #endregion

        #region Private Fields
        // Private vars //
        private int healthPotions;
        /// <summary>
        /// Inventory counts. The public setters clamp them at zero, but the direct decrements in
        /// this class do not go through those setters.
        /// </summary>
        private int daggers;
        private int invisibilityPotions;
        private int torches;
        /// <summary>
        /// Set when a torch is used; cleared by the first read of DroppedTorch.
        /// </summary>
        private bool droppedTorch;
        /// <summary>
        /// Refreshed by GetTorches. It blocks dropping a second torch on the same tile.
        /// </summary>
        private bool standingOnTorch;
        private int resurrections;
        private int keys;

        /// <summary>
        /// Remaining turns of each effect. Item use sets them, and DoubleDamageTick or
        /// InvisibilityTick counts them down to zero.
        /// </summary>
        private int doubleDamageDuration;
        private int invisibilityDuration;

        /// <summary>
        /// Ranges from 0 to 20. ConstantUpdate ramps it one step per call, and DrawFrame divides it
        /// by 20 to get the outline strength.
        /// </summary>
        private int damageGlow;

        private Texture2D interfaceBackground;
        private Texture2D interfaceHeart;
        private Texture2D interfaceHeartCross;
        private Texture2D interfaceItems;
        private Texture2D interfaceActiveItem;

        /// <summary>
        /// Six fading alphas indexed by sidebar slot: 0 health potion, 1 dagger, 2 invisibility, 3
        /// torch, 4 resurrection, 5 key. Activations flash when an item is used; gains flash when
        /// one is received.
        /// </summary>
        private int[] interfaceActivations;
        private int[] interfaceGains;

        /// <summary>
        /// Set to 2 when the player is hit. DrawInterface shrinks it by 0.1 per call to animate the
        /// lost heart.
        /// </summary>
        private float heartShatter;

        private SpriteFont gameFont;

        /// <summary>
        /// Index into the mini-item strip for the pickup popup, where -1 means no popup. The values
        /// are 0 health potion, 1 dagger, 2 invisibility, 3 resurrection, 4 torch.
        /// </summary>
        private int lootPickedUp = -1;
        /// <summary>
        /// Popup alpha. It starts at 255 and Draw lowers it by 2 per call.
        /// </summary>
        private int lootPickUpProgress;
        private Point lootLocation = new Point(-1, -1);
	  private Color unavailableItem = new Color(120, 120, 120);

        /// <summary>
        /// A move stored by QueueNextMove; null when nothing is queued.
        /// </summary>
        private QueueNextMoveDelegate queueNextMoveDelegate;
        private Point startingPoint;
        /// <summary>
        /// Spawn point plus every point added by AddCheckpoint, in insertion order. Update and
        /// ReturnToStart both scan it.
        /// </summary>
        private List<Point> checkpoints;

        // Touch-related fields //
        private bool useAnyCheckpoint;
        private Point touchPoint = new Point(-1, -1);
        /// <summary>
        /// Time of the previous press, used to spot double-clicks.
        /// </summary>
        private DateTime clickTime = DateTime.MinValue;
        private bool mouseClick;
        /// <summary>
        /// True only for the single MouseUpdate call right after a press ends. The swipe tests read
        /// it, so a swipe is seen once.
        /// </summary>
        private bool mouseRelease;
        private bool doubleClick;
        
	  private Texture2D invisibleSpriteTexture;
        
	  private bool invulnerable;

        private Texture2D miniItemTexture;
        /// <summary>
        /// Hit boxes for the sidebar slots in this order: health potion, resurrection, dagger,
        /// invisibility, torch, key. Each origin is twice the matching icon position in
        /// DrawInterface; for example, icon 514,56 gives 1028,112.
        /// </summary>
        private static Rectangle[] interfaceRectangles = new Rectangle[] {
            new Rectangle(1028, 112, 60, 60),
            new Rectangle(1164, 112, 60, 60),
            new Rectangle(1028, 208, 60, 60),
            new Rectangle(1164, 208, 60, 60),
            new Rectangle(1028, 304, 60, 60),
            new Rectangle(1164, 304, 60, 60)
        };
        #endregion

        public Point StartingPoint
        {
            // Initially the spawn point. Update moves it to the most recent checkpoint the player
            // stood on, and Resurrect sends the player there.
            get { return startingPoint; }
	  }

        public void AddCheckpoint(Point point)
        {
            checkpoints.Add(point);
        }

        /// <summary>
        /// With useAnyCheckpoint off, the player goes back to startingPoint no matter what stands
        /// there. With it on, the player goes to the first checkpoint in list order that no enemy
        /// occupies.
        /// </summary>
        public void ReturnToStart(List<Enemy> enemies)
        {
            if (!useAnyCheckpoint)
            {
                OldPosition = startingPoint;
                NewPosition = startingPoint;
            }
            else
            {
                // Skips any checkpoint where an enemy's old or new position matches. If every
                // checkpoint is taken, the loop ends without a break and the player does not move.
                foreach (Point checkpoint in checkpoints)
                {
                    bool nope = false;
                    foreach (Enemy enemy in enemies)
                    {
                        nope |= ((enemy.OldPosition.X == checkpoint.X && enemy.OldPosition.Y == checkpoint.Y) || (enemy.NewPosition.X == checkpoint.X && enemy.NewPosition.Y == checkpoint.Y));
                    }
                    if (!nope)
                    {
                        OldPosition = checkpoint;
                        NewPosition = checkpoint;
                        break;
                    }
                }
            }
	  }

        public bool UseAnyCheckpoint
        {
            get { return useAnyCheckpoint; }
            set { useAnyCheckpoint = value; }
	  }

        /// <summary>
        /// Seeds checkpoints with the start point, so the list is never empty and ReturnToStart
        /// always has at least one candidate.
        /// </summary>
        public Player(Point start)
            : base(start)
        {
            startingPoint = start;
            checkpoints = new List<Point>();
            checkpoints.Add(start);
	  }

        public override void NameMe()
        {
            name = "You";
            description = "It's you! Didn't you know that?";
	  }

        /// <summary>
        /// Restores health and the five counted items from SaveData. Keys, effect durations and
        /// checkpoints are not among the restored values.
        /// </summary>
        public void Load()
        {
            Health = SaveData.Health;
            healthPotions = SaveData.HealthPotions;
            daggers = SaveData.Daggers;
            invisibilityPotions = SaveData.InvisibilityPotions;
            torches = SaveData.Torches;
            resurrections = SaveData.Resurrections;
        }

        public bool Invisible
        {
            get { return invisibilityDuration > 0; }
		}

        /// <summary>
        /// The getter always reports false. The setter stores into invulnerable, which Draw and
        /// DrawInterface read to choose the shell effect and blue hearts.
        /// </summary>
        public bool Invulnerable
        {
            get { return false; }
            set { invulnerable = value; }
        }

        public int HealthPotions
        {
            get { return healthPotions; }
            set { healthPotions = Math.Max(0, value); }
	  }

        public int Daggers
        {
            get { return daggers; }
            set { daggers = Math.Max(0, value); }
	  }

        public int InvisibilityPotions
        {
            get { return invisibilityPotions; }
            set { invisibilityPotions = Math.Max(0, value); }
	  }

        public int Torches
        {
            get { return torches; }
            set { torches = Math.Max(0, value); }
	  }

        public bool DroppedTorch
        {
            // Read-and-clear: the first read after a torch is used returns true, and later reads
            // return false until another torch is used.
            get { bool hold = droppedTorch; droppedTorch = false; return hold; }
	  }

        public int Resurrections
        {
            get { return resurrections; }
            set { resurrections = Math.Max(0, value); }
	  }

        public int ItemKeys
        {
            get { return keys; }
            // Every assignment, increase or decrease, plays the key sound and starts the green
            // gain flash on slot 5.
            set 
            {
	            keys = Math.Max(0, value);
                        AudioManager.KeyDrop();
                        interfaceGains[5] = activeValue;
            }
	  }

        public int DoubleDamageDuration
        {
            get { return doubleDamageDuration; }
        }

        public int InvisibilityDuration
        {
            get { return invisibilityDuration; }
	  }

        /// <summary>
        /// These tick methods are not called from within this class. Each call removes one turn,
        /// and the duration stops at zero.
        /// </summary>
        public void DoubleDamageTick()
        {
            if (doubleDamageDuration > 0)
            {
                doubleDamageDuration--;
            }
	  }

        public void InvisibilityTick()
        {
            if (invisibilityDuration > 0)
            {
                invisibilityDuration--;
            }
	  }

        /// <summary>
        /// Sends the player to startingPoint, which is the last checkpoint stood on, restores full
        /// health and flashes slot 4.
        /// </summary>
        public void Resurrect(List<Enemy> enemies)
        {
            OldPosition = startingPoint;
            NewPosition = startingPoint;
            Health = MaximumHealth;
            interfaceActivations[4] = activeValue;
            // Not clamped, unlike the Resurrections setter.
            resurrections--;

            // After the move, any enemy whose old position is the respawn tile loses its full
            // MaximumHealth. For example, an enemy at 3 of 3 health drops to 0.
            foreach(Enemy enemy in enemies)
            {
	            if(OldPosition == enemy.OldPosition)
                {
                   enemy.Health-= enemy.MaximumHealth;
                }
            }
	  }

        public override bool CanRetakeTurn
        {
            get { return true; }
		}

        public override bool CanOpenDoors
        {
            get { return true; }
        }

        public override bool CanOpenLockedDoors
        {
            get { return keys > 0; }
        }

        /// <summary>
        /// Decrements without the clamp or the sound used by the ItemKeys setter. Instead it
        /// flashes the usage highlight on slot 5.
        /// </summary>
        public void ConsumeKey()
        {
            keys--;
            interfaceActivations[5] = activeValue;
        }

        public override bool CanOpenChests
        {
            get { return true; }
		}

        public override int Attack
        {
            get 
            { 
	            // Damage is 2 while a dagger effect has turns left, otherwise 1.
	            if (doubleDamageDuration != 0)
                {
                    return 2;
                }
                return 1;
            }
	  }

        public override int MaximumHealth
        {
            // Difficulty 0 gives 4 hearts, and difficulty 2 gives 2 hearts. DrawInterface crosses
            // out the slots above this value.
            get { return 4 - SaveData.Difficulty; }
		}

        public override bool Footsteps
        {
            get { return true; }
		}

        public override void Attacked()
        {
            ScreenRenderTarget2D.Shake();
            // Starts the heart-break animation that DrawInterface plays over the heart slot just
            // past the remaining health.
            heartShatter = 2f;
            
	    base.Attacked();
		}

        public override Texture2D SpriteTexture
        {
            get 
            {
                // Switches to the invisible sheet while invisibility lasts. DrawFrame also changes
                // its column step to match.
                if (invisibilityDuration != 0)
                {
                    return invisibleSpriteTexture;
                }
                return BaseSpriteTexture; 
            }
		}

        public override void LoadContent(ContentManager content)
        {
            BaseSpriteTexture = content.Load<Texture2D>("Entities/Player");
            invisibleSpriteTexture = content.Load<Texture2D>("Entities/PlayerInvisible");
            miniItemTexture = content.Load<Texture2D>("Interface/MiniItems");
            
	        frame = new RenderTarget2D(graphicsDevice, 30, 30);
            gameFont = content.Load<SpriteFont>("Interface/GameFont");

            interfaceBackground = content.Load<Texture2D>("Interface/SideBarBackground");
            interfaceHeart = content.Load<Texture2D>("Interface/Heart");
            interfaceHeartCross = content.Load<Texture2D>("Interface/HeartCross");
            interfaceItems = content.Load<Texture2D>("Interface/Items");
            interfaceActiveItem = content.Load<Texture2D>("Interface/ActiveEffectSquare");

            // The six flash counters are allocated here, so any code that writes them must run
            // after LoadContent.
            interfaceActivations = new int[6];
            interfaceGains = new int[6];
        }

        /// Handles mouse / touch input (both use the MouseState class).
        /// This method is called at the start of QueueNextMove().
        private void MouseUpdate()
        {
            // A new press while not already holding records the start point. Two presses less than
            // 260 ms apart set doubleClick, which stays set until MouseDoubleClick reads it.
            if (!mouseClick && ControlHelper.Pressed)
            {
                mouseClick = true;
                mouseRelease = false;
                touchPoint = ControlHelper.Position;
                if (DateTime.Now - clickTime < TimeSpan.FromMilliseconds(260))
                {
                    doubleClick = true;
                }
                clickTime = DateTime.Now;
            }
            else if(ControlHelper.Released || !mouseClick)
            {
                if (mouseClick)
                {
                    mouseRelease = true;
                    mouseClick = false;
                }
                else { mouseRelease = false; }
            }
        }
        
        /// <summary>
        /// A swipe counts as up only if it travels more than 40 pixels upward and its vertical
        /// travel beats 1.3 times the horizontal. For example, 100,200 to 110,140 gives 60 against
        /// 13, so it is up.
        /// </summary>
        private bool MouseUp()
        {
            if (!mouseRelease) return false;
            int mGoX = ControlHelper.X - touchPoint.X;
            float mGoY = Math.Abs(ControlHelper.Y - touchPoint.Y);
            float mGoXLinear = Math.Abs(mGoX) * 1.3f;
            return ControlHelper.Y < touchPoint.Y && mGoY > minimumMouseMotion && mGoY > mGoXLinear;
        }
        private bool MouseDown()
        {
            if (!mouseRelease) return false;
            int mGoX = ControlHelper.X - touchPoint.X;
            float mGoY = Math.Abs(ControlHelper.Y - touchPoint.Y);
            float mGoXLinear = Math.Abs(mGoX) * 1.3f;
            return ControlHelper.Y > touchPoint.Y && mGoY > minimumMouseMotion && mGoY > mGoXLinear;
        }
        /// <summary>
        /// Left and right apply the 1.3 factor to the vertical travel instead. A 50-by-50 diagonal
        /// fails both tests (50 is not above 65), so it produces no move.
        /// </summary>
        private bool MouseLeft()
        {
            if (!mouseRelease) return false;

            int mGoX = ControlHelper.X - touchPoint.X;
            int mGoY = ControlHelper.Y - touchPoint.Y;
            float mGoXLinear = Math.Abs(mGoX);
            float mGoYLinear = Math.Abs(mGoY) * 1.3f;
            return mGoX < -minimumMouseMotion && mGoXLinear > mGoYLinear;
        }

        private bool MouseRight()
        {
            if (!mouseRelease) return false;

            int mGoX = ControlHelper.X - touchPoint.X;
            int mGoY = ControlHelper.Y - touchPoint.Y;
            float mGoXLinear = Math.Abs(mGoX);
            float mGoYLinear = Math.Abs(mGoY) * 1.3f;
            return mGoX > minimumMouseMotion && mGoXLinear > mGoYLinear;
        }
        
        /// <summary>
        /// Read-and-clear, so each double-click triggers at most one StayStill.
        /// </summary>
        private bool MouseDoubleClick()
        {
            bool wasDoubleClick = doubleClick;
            doubleClick = false;
            return wasDoubleClick;
        }

        /// <summary>
        /// Must be called before ProcessDecision so the torch check sees the player's current tile.
        /// It compares against OldPosition.
        /// </summary>
        public void GetTorches(List<Point> torches)
        {
            standingOnTorch = false;
            foreach (Point torch in torches)
            {
                standingOnTorch |= torch == OldPosition;
            }
        }

        /// <summary>
        /// Stores the first matching direction, or stay, in priority order up, down, left, right,
        /// stay. It overwrites any move queued earlier, never uses items, and leaves the queue
        /// unchanged when nothing matches.
        /// </summary>
        public void QueueNextMove()
        {
            KeyboardState keyboardState = Keyboard.GetState();

            // Shares MouseUpdate with ProcessDecision, so a one-shot swipe release is seen by
            // whichever of the two calls runs first.
            MouseUpdate();
            if ((keyboardState.IsKeyDown(Keys.W) || keyboardState.IsKeyDown(Keys.Up) || MouseUp() || DirectionalPad.Up))
            {
                queueNextMoveDelegate = delegate { MoveUp(); };
            }
            else if ((keyboardState.IsKeyDown(Keys.S) || keyboardState.IsKeyDown(Keys.Down) || MouseDown() || DirectionalPad.Down))
            {
                queueNextMoveDelegate = delegate { MoveDown(); };
            }
            else if ((keyboardState.IsKeyDown(Keys.A) || keyboardState.IsKeyDown(Keys.Left) || MouseLeft() || DirectionalPad.Left))
            {
                queueNextMoveDelegate = delegate { MoveLeft(); };
            }
            else if ((keyboardState.IsKeyDown(Keys.D) || keyboardState.IsKeyDown(Keys.Right) || MouseRight() || DirectionalPad.Right))
            {
                queueNextMoveDelegate = delegate { MoveRight(); };
            }
            else if ((keyboardState.IsKeyDown(Keys.Space) || MouseDoubleClick() || DirectionalPad.Still))
            {
                queueNextMoveDelegate = delegate { StayStill(); };
            }
        }

        public override void ProcessDecision(Player player, List<Enemy> enemies, int[,] tiles)
        {
            // With nothing queued, input is polled directly. Movement wins over item use, and item
            // use wins over standing still. If nothing matches, no action is taken.
            if (queueNextMoveDelegate == null)
            {
                KeyboardState keyboard = Keyboard.GetState();

                MouseUpdate();

                if (keyboard.IsKeyDown(Keys.W) || keyboard.IsKeyDown(Keys.Up) || MouseUp() || DirectionalPad.Up)
                {
                    MoveUp();
                }
                else if (keyboard.IsKeyDown(Keys.S) || keyboard.IsKeyDown(Keys.Down) || MouseDown() || DirectionalPad.Down)
                {
                    MoveDown();
                }
                else if (keyboard.IsKeyDown(Keys.A) || keyboard.IsKeyDown(Keys.Left) || MouseLeft() || DirectionalPad.Left)
                {
                    MoveLeft();
                }
                else if (keyboard.IsKeyDown(Keys.D) || keyboard.IsKeyDown(Keys.Right) || MouseRight() || DirectionalPad.Right)
                {
                    MoveRight();
                }
                else if ((ControlHelper.Pressed && interfaceRectangles[0].Contains(ControlHelper.Position) || keyboard.IsKeyDown(Keys.D1)) &&
                    Health < MaximumHealth && healthPotions > 0)
                {
                    healthPotions--;
                    interfaceActivations[0] = activeValue;
                    Health = MaximumHealth;
                }
                else if ((ControlHelper.Pressed && interfaceRectangles[2].Contains(ControlHelper.Position) || keyboard.IsKeyDown(Keys.D2)) && 
                    doubleDamageDuration == 0 && daggers > 0)
                {
                    daggers--;
                    interfaceActivations[1] = activeValue;
                    // Dagger use grants 12 turns of double damage and cannot stack with an active
                    // effect.
                    doubleDamageDuration = 12;
                }
                else if ((ControlHelper.Pressed && interfaceRectangles[3].Contains(ControlHelper.Position) || keyboard.IsKeyDown(Keys.D3)) &&
                    invisibilityDuration == 0 && invisibilityPotions > 0)
                {
                    invisibilityPotions--;
                    interfaceActivations[2] = activeValue;
                    // Invisibility lasts 7 turns and likewise cannot be re-used while active.
                    invisibilityDuration = 7;
                }
                else if ((ControlHelper.Pressed && interfaceRectangles[4].Contains(ControlHelper.Position) || keyboard.IsKeyDown(Keys.D4)) &&
                    !standingOnTorch && torches > 0)
                {
                    torches--;
                    interfaceActivations[3] = activeValue;
                    // Only raises the flag. Some other code must read DroppedTorch to actually
                    // place the torch.
                    droppedTorch = true;
                }
                else if (keyboard.IsKeyDown(Keys.Space) || MouseDoubleClick() || DirectionalPad.Still)
                {
                    StayStill();
                }
	    }
            else
            {
                // A queued move wins over any current input. It runs once and the queue is
                // cleared.
                queueNextMoveDelegate.Invoke();
                queueNextMoveDelegate = null;
            }
        }

        public override void ConstantUpdate(Player player, List<Enemy> enemies, int[,] tiles, int[,] light, Point mousePosition)
        {
            // Moves the glow one step toward 20 while double damage is active, and toward 0
            // otherwise. The outline therefore fades in and out over 20 calls.
            if (doubleDamageDuration > 0 && damageGlow < 20)
            {
                damageGlow++;
            }
            else if (doubleDamageDuration <= 0 && damageGlow > 0)
            {
                damageGlow--;
            }
            // Shows the tooltip for whichever sidebar slot is under the cursor, checked in
            // interfaceRectangles order. At difficulty 3 and above, the health potion and idol
            // slots show different text.
            if (interfaceRectangles[0].Contains(ControlHelper.Position))
            {
	            if (SaveData.Difficulty < 3)
                {
                    Tooltip.Render(ControlHelper.Position, "Healing Potion\nPress to use.\nRestores you to full health.");
                }
                else
                {
                    Tooltip.Render(ControlHelper.Position, "Healing Potion\nPerfectionists don't use these.");
                }
            }
            else if (interfaceRectangles[1].Contains(ControlHelper.Position))
            {
	            if (SaveData.Difficulty < 3)
                {
                    Tooltip.Render(ControlHelper.Position, "Resurrecting Idol\nActivates on death.\nReturns you to a safe place and restores you to full health.");
                }
                else
                {
                    Tooltip.Render(ControlHelper.Position, "Resurrecting Idol\nPerfectionists don't die.");
                }
            }
            else if (interfaceRectangles[2].Contains(ControlHelper.Position))
            {
                Tooltip.Render(ControlHelper.Position, "Power Potion\nPress to use.\nDoubles your damage for a short duration.");
            }
            else if (interfaceRectangles[3].Contains(ControlHelper.Position))
            {
                Tooltip.Render(ControlHelper.Position, "Invisibility Potion\nPress to use.\nRenders you invisible for a short duration.");
            }
            else if (interfaceRectangles[4].Contains(ControlHelper.Position))
            {
                Tooltip.Render(ControlHelper.Position, "Torch\nPress to use.\nDrops a torch, illuminating an area permanently.");
            }
            else if (interfaceRectangles[5].Contains(ControlHelper.Position))
            {
                Tooltip.Render(ControlHelper.Position, "Key\nUsed automatically on locked doors.\nAllows you to delve deeper into the dungeon.");
            }

            base.ConstantUpdate(player, enemies, tiles, light, mousePosition);
        }

        public override bool Update(Player player, List<Enemy> enemies, int[,] tiles)
        {
            // Every checkpoint equal to the player's tile becomes the respawn point. Stepping on
            // any checkpoint, including one reached earlier, moves startingPoint there.
            foreach (Point point in checkpoints)
            {
                if (OldPosition == point)
                {
                    startingPoint = point;
                }
            }

            return base.Update(player, enemies, tiles);
        }

        protected override void LootChest(Point chest)
        {
            // The total count of the five consumables sets a tier. Holding more of an item than
            // the tier lowers that item's share of the roll.
            int total = healthPotions + daggers + invisibilityPotions + torches + resurrections;
            lootLocation = chest;
            if (SaveData.Difficulty < 3)
            {
                // Tier 1
                int tier = total / 5;
                // Below difficulty 3, a player with no health potions always gets one.
                if (healthPotions < 1)
                {
                    healthPotions++;
                    lootPickedUp = 0;
                    lootPickUpProgress = 255;
                }
                else
                {
                    // Builds cumulative weights: base 8 for health, 4 for daggers, 4 for
                    // invisibility, 4 for torches and 2 for resurrections, each reduced by how far
                    // its count exceeds the tier. Example: counts 2,1,0,2,0 give total 5 and tier
                    // 1. The bounds are then 7, 11, 15, 18 and 20, so a roll of 0 to 6 gives
                    // health and 18 to 19 gives an idol.
                    int healthPotionPart = 8 - Math.Max(healthPotions - tier, 0);
                    int daggerPart = healthPotionPart + 4 - Math.Max(daggers - tier, 0);
                    int invisibilityPotionPart = daggerPart + 4 - Math.Max(invisibilityPotions - tier, 0);
                    int torchesPart = invisibilityPotionPart + 4 - Math.Max(torches - tier, 0);
                    int resurrectionsPart = torchesPart + 2 - Math.Max(resurrections - tier, 0);
                    int selection = random.Next(resurrectionsPart);
                    if (selection < healthPotionPart)
                    {
                        healthPotions++;
                        lootPickedUp = 0;
                        lootPickUpProgress = 255;
                    }
                    else if (selection < daggerPart)
                    {
                        daggers++;
                        lootPickedUp = 1;
                        lootPickUpProgress = 255;
                    }
                    else if (selection < invisibilityPotionPart)
                    {
                        invisibilityPotions++;
                        lootPickedUp = 2;
                        lootPickUpProgress = 255;
                    }
                    else if (selection < torchesPart)
                    {
                        torches++;
                        lootPickedUp = 4;
                        lootPickUpProgress = 255;
                    }
                    else if (selection < resurrectionsPart)
                    {
                        resurrections++;
                        lootPickedUp = 3;
                        lootPickUpProgress = 255;
                    }
                }
            }
            else
            {
                // Tier 2
                int tier = total / 3;
                int daggerPart = 4 - Math.Max(daggers - tier, 0);
                int invisibilityPotionPart = daggerPart + 4 - Math.Max(invisibilityPotions - tier, 0);
                int torchesPart = invisibilityPotionPart + 4 - Math.Max(torches - tier, 0);
                int selection = random.Next(torchesPart);
                if (selection < daggerPart)
                {
                    daggers++;
                    lootPickedUp = 1;
                    lootPickUpProgress = 255;
                }
                else if (selection < invisibilityPotionPart)
                {
                    invisibilityPotions++;
                    lootPickedUp = 2;
                    lootPickUpProgress = 255;
                }
                else if (selection < torchesPart)
                {
                    torches++;
                    lootPickedUp = 4;
                    lootPickUpProgress = 255;
                }
            }
	        // Maps the popup index to a sidebar slot. The two orders differ: popup 3 is the
	        // resurrection idol (slot 4), and popup 4 is the torch (slot 3).
	        if(lootPickedUp == 0)
            {
                interfaceGains[0] = activeValue;
            }
            else if (lootPickedUp == 1)
            {
                interfaceGains[1] = activeValue;
            }
            else if (lootPickedUp == 2)
            {
                interfaceGains[2] = activeValue;
            }
            else if (lootPickedUp == 3)
            {
                interfaceGains[4] = activeValue;
            }
            else if (lootPickedUp == 4)
            {
                interfaceGains[3] = activeValue;
            }
	  }

        public override void DrawFrame(SpriteBatch spriteBatch)
        {
            DrawFrameBegin(spriteBatch);

	        if (damageGlow > 0)
            {
	            // Sets the outline strength from 0 to 1 and applies the effect's second pass
	            // before the sprite is drawn.
	            outlineEffect.Parameters["outlineAmount"].SetValue((float)damageGlow / 20);
                outlineEffect.Techniques[0].Passes[1].Apply();
            }

            int spriteX = 0;
            int spriteY = 0;
            bool flip = false;

            if (invisibilityDuration <= 0)
            {
                // The normal sheet has two 30-pixel columns per sprite version, with the death
                // frames in the second. The invisible sheet steps by one column per version.
                spriteX = SaveData.SpriteVersion * 60;
            }
            else
            {
                spriteX = SaveData.SpriteVersion * 30;
            }

            if (moveDirection != MoveDirection.Still)
            {
                if (lookDirection == MoveDirection.Left)
                {
                    // The walk frame comes from the first decimal of MoveProgress. For example,
                    // 0.37 gives row 3, which is y 90. The sheet faces left, so looking right sets
                    // the mirror flag. Any other look direction keeps row 0 unflipped.
                    spriteY = 30 * ((int)(MoveProgress * 10) % 10);
                    flip = false;
                }
                else if (lookDirection == MoveDirection.Right)
                {
                    spriteY = 30 * ((int)(MoveProgress * 10) % 10);
                    flip = true;
                }
            }
            else
            {
                if (lookDirection == MoveDirection.Left)
                {
                    spriteY = 0;
                    flip = false;
                }
                else if (lookDirection == MoveDirection.Right)
                {
                    spriteY = 0;
                    flip = true;
                }
            }

            if (Alive)
            {
                spriteBatch.Draw(SpriteTexture, Vector2.Zero, new Rectangle(spriteX, spriteY, 30, 30), Color.White, 0, Vector2.Zero, 1, flip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0);
            }
            else
            {
                if (deathAnimation < 1)
                {
                    // Advances 0.04 per call and caps at 1. Multiplying by 9 walks death rows 0
                    // through 9 over 25 calls, then holds on the last row.
                    deathAnimation += 0.04f;
                }
                else
                {
                    deathAnimation = 1;
                }
                spriteBatch.Draw(SpriteTexture, Vector2.Zero, new Rectangle(spriteX + 30, 30 * (int)(deathAnimation * 9), 30, 30), Color.White, 0, Vector2.Zero, 1, flip ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0);
            }

            DrawFrameEnd(spriteBatch);
	  }

        public override void Draw(SpriteBatch spriteBatch)
        {
	        // Invulnerable players are drawn through the shell effect without a health bar. The
	        // "Off" pass afterwards resets the effect for later draws.
	        if (!invulnerable)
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

            if (lootPickedUp != -1)
            {
                // The popup fades by 2 alpha per Draw and floats upward by (progress − 255) / 15
                // pixels. For example, progress 225 lifts it 2 pixels. It clears itself once alpha
                // reaches zero.
                lootPickUpProgress -= 2;
                if (lootPickUpProgress <= 0)
                {
                    lootPickUpProgress = 0;
                    lootPickedUp = -1;
                }
                else
                {
                    spriteBatch.Draw(miniItemTexture, new Rectangle(lootLocation.X * tileSize + 8, lootLocation.Y * tileSize + 3 + (lootPickUpProgress - 255) / 15, 15, 15), new Rectangle(lootPickedUp * 15, 0, 15, 15), new Color(255, 255, 255, lootPickUpProgress));
                }
            }
	    }

        public void DrawInterface(SpriteBatch spriteBatch)
        {
            // Assumes the caller has an open SpriteBatch. On return, the batch has been restarted
            // with the settings below and is still open.
            spriteBatch.Draw(interfaceBackground, new Rectangle(480, 0, 160, 360), Color.White);

            // Hearts are spaced 33 pixels apart from x 507. While invulnerable they are tinted
            // blue.
            for (int i = 0; i < Health; i++)
            {
                spriteBatch.Draw(interfaceHeart, new Rectangle(507 + i * 33, 11, 34, 32), new Rectangle(0, 0, 34, 32), invulnerable ? new Color(0, 0, 255) : Color.White);
            }

            if (heartShatter > 0)
            {
                // Draws the lost heart at index Health. Its frame is picked from heartShatter, and
                // its alpha follows the square root of heartShatter/2, so 2 gives 255 and 0.5
                // gives about 127.
                spriteBatch.Draw(interfaceHeart, new Rectangle(507 + Health * 33, 11, 34, 32), new Rectangle(34 * (int)(heartShatter + 0.1f), 0, 34, 32), invulnerable ? new Color(0, 0, 255) : new Color(255, 255, 255, (int)(255 * Math.Pow(heartShatter / 2.0f, 0.5f))));
                heartShatter -= 0.1f;
            }
            else
            {
                heartShatter = 0.0f;
            }

            // Crosses out the four heart slots from index 3 down to MaximumHealth. With
            // MaximumHealth at 4, nothing is crossed.
            for (int i = 3; i >= MaximumHealth; i--)
            {
                spriteBatch.Draw(interfaceHeartCross, new Rectangle(509 + i * 33, 13, 30, 28), Color.White);
            }

            // Every call fades all six gain and activation flashes by 4. The sidebar must be drawn
            // once per frame for the fades to run at the expected rate.
            for (int i = 0; i < 6; i++)
            {
	            if (interfaceGains[i] > 0)
                {
                    interfaceGains[i] -= 4;
                }
                if (interfaceActivations[i] > 0)
                {
                    interfaceActivations[i] -= 4;
                }
            }

            // Each slot is drawn in three layers: a green gain flash, a yellow activation flash,
            // then the icon, greyed when the count is zero.
            spriteBatch.Draw(interfaceActiveItem, new Rectangle(514, 56, 30, 30), new Rectangle(0, 0, 30, 30), new Color(140, 255, 140, interfaceGains[0]));
            spriteBatch.Draw(interfaceActiveItem, new Rectangle(514, 56, 30, 30), new Rectangle(0, 0, 30, 30), new Color(255, 255, 200, interfaceActivations[0]));
            spriteBatch.Draw(interfaceItems, new Rectangle(514, 56, 30, 30), new Rectangle(0, 0, 30, 30), healthPotions > 0 ? Color.White : unavailableItem);

            spriteBatch.Draw(interfaceActiveItem, new Rectangle(582, 56, 30, 30), new Rectangle(0, 0, 30, 30), new Color(140, 255, 140, interfaceGains[4]));
            spriteBatch.Draw(interfaceActiveItem, new Rectangle(582, 56, 30, 30), new Rectangle(0, 0, 30, 30), new Color(255, 255, 200, interfaceActivations[4]));
            spriteBatch.Draw(interfaceItems, new Rectangle(582, 56, 30, 30), new Rectangle(150, 0, 30, 30), resurrections > 0 ? Color.White : unavailableItem);

            spriteBatch.Draw(interfaceActiveItem, new Rectangle(514, 104, 30, 30), new Rectangle(0, 0, 30, 30), new Color(140, 255, 140, interfaceGains[1]));
            spriteBatch.Draw(interfaceActiveItem, new Rectangle(514, 104, 30, 30), new Rectangle(0, 0, 30, 30), new Color(255, 255, 200, interfaceActivations[1]));
            spriteBatch.Draw(interfaceItems, new Rectangle(514, 104, 30, 30), new Rectangle(30, 0, 30, 30), daggers > 0 ? Color.White : unavailableItem);

            spriteBatch.Draw(interfaceActiveItem, new Rectangle(582, 104, 30, 30), new Rectangle(0, 0, 30, 30), new Color(140, 255, 140, interfaceGains[2]));
            spriteBatch.Draw(interfaceActiveItem, new Rectangle(582, 104, 30, 30), new Rectangle(0, 0, 30, 30), new Color(255, 255, 200, interfaceActivations[2]));
            spriteBatch.Draw(interfaceItems, new Rectangle(582, 104, 30, 30), new Rectangle(60, 0, 30, 30), invisibilityPotions > 0 ? Color.White : unavailableItem);

            spriteBatch.Draw(interfaceActiveItem, new Rectangle(514, 152, 30, 30), new Rectangle(0, 0, 30, 30), new Color(140, 255, 140, interfaceGains[3]));
            spriteBatch.Draw(interfaceActiveItem, new Rectangle(514, 152, 30, 30), new Rectangle(0, 0, 30, 30), new Color(255, 255, 200, interfaceActivations[3]));
            spriteBatch.Draw(interfaceItems, new Rectangle(514, 152, 30, 30), new Rectangle(90, 0, 30, 30), torches > 0 ? Color.White : unavailableItem);

            spriteBatch.Draw(interfaceActiveItem, new Rectangle(582, 152, 30, 30), new Rectangle(0, 0, 30, 30), new Color(140, 255, 140, interfaceGains[5]));
            spriteBatch.Draw(interfaceActiveItem, new Rectangle(582, 152, 30, 30), new Rectangle(0, 0, 30, 30), new Color(255, 255, 200, interfaceActivations[5]));
            spriteBatch.Draw(interfaceItems, new Rectangle(582, 152, 30, 30), new Rectangle(180, 0, 30, 30), keys > 0 ? Color.White : unavailableItem);

            // The batch is restarted with Immediate sorting, non-premultiplied blending and point
            // sampling and no transform matrix. The count text uses the same doubled coordinates
            // as interfaceRectangles.
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, SamplerState.PointClamp, null, null);

            spriteBatch.DrawString(gameFont, healthPotions.ToString(), new Vector2(1108, 132), Color.White);
            spriteBatch.DrawString(gameFont, resurrections.ToString(), new Vector2(1244, 132), Color.White);
            spriteBatch.DrawString(gameFont, daggers.ToString(), new Vector2(1108, 228), Color.White);
            spriteBatch.DrawString(gameFont, invisibilityPotions.ToString(), new Vector2(1244, 228), Color.White);
            spriteBatch.DrawString(gameFont, torches.ToString(), new Vector2(1108, 324), Color.White);
            spriteBatch.DrawString(gameFont, keys.ToString(), new Vector2(1244, 324), Color.White);
	  }
    }
}
