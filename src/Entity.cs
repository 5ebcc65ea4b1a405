/*
 * Abstract base for every creature on the 16×12 tile board, combining grid movement, collision,
 * attacks, health and drawing. A turn starts when ResetMoveDirection marks the move Undecided. The
 * next Update asks the subclass's ProcessDecision to choose, and the Move, StayStill and Skip
 * helpers set the target tile and the starting progress. Later Update calls advance MoveProgress.
 * Past the halfway point they check the target against the tile map, the player and the enemy
 * list, and on a hit they apply an attack, door, lock or chest effect and animate back. The sprite
 * is rendered into a per-entity render target through the outline shader, then drawn at the eased
 * Position with a health bar. Shared textures, shaders and the graphics device are static and come
 * from LoadSharedContent.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DarkHeartDungeon
{
    public abstract class Entity
    {
        /// <summary>
        /// The tile the entity stands on; it changes only when Update reaches the arrival step.
        /// </summary>
        private Point _oldPosition;
        /// <summary>
        /// The tile the current move heads for; it equals _oldPosition for standing turns and after
        /// a bounced move.
        /// </summary>
        private Point _newPosition;
        /// <summary>
        /// Goes from 0 at _oldPosition to 1 at _newPosition and is used as the blend factor for
        /// Position.
        /// </summary>
        private float _moveProgress;
        /// <summary>
        /// Undecided makes the next Update call ProcessDecision; Still marks a standing turn, which
        /// suppresses the wall-bump sound.
        /// </summary>
        public MoveDirection moveDirection;
        /// <summary>
        /// Set once a collision is confirmed past the halfway point; while it is true, progress
        /// runs backwards instead of forwards.
        /// </summary>
        private bool _moveFailed;

        /// <summary>
        /// The tile size in pixels.
        /// </summary>
        public const int tileSize = 30;

        /// <summary>
        /// Clamps to columns 0–15 and rows 0–11; for example, (17, -2) is stored as (15, 0). The
        /// Move helpers and Update write the fields directly, so only assignments through these
        /// properties are clamped.
        /// </summary>
        public Point OldPosition
        {
            get { return _oldPosition; }
            set { _oldPosition = new Point(MathHelper.Clamp(value.X, 0, 15), MathHelper.Clamp(value.Y, 0, 11)); }
        }

        public Point NewPosition
        {
            get { return _newPosition; }
            set { _newPosition = new Point(MathHelper.Clamp(value.X, 0, 15), MathHelper.Clamp(value.Y, 0, 11)); }
        }

        /// <summary>
        /// Switches to the target row once progress reaches 0.6. An entity moving down from row 3
        /// to row 4 reports 3 at progress 0.5 and 4 at progress 0.6.
        /// </summary>
        public int DrawDepth
        {
            get
            {
                if (MoveProgress < 0.6f)
                {
                    return OldPosition.Y;
                }
                return NewPosition.Y;
            }
        }

        /// <summary>
        /// Shown in the hover tooltip built in ConstantUpdate, as the name line and the last line.
        /// </summary>
        protected string name = "DEBUG: Unlabelled.";
        protected string description = "DEBUG: Fill this in.";

        /// <summary>
        /// Progress added per Update call. At 0.05, a move started by a Move helper at progress
        /// 0.05 needs about 19 more calls to reach 1.
        /// </summary>
        private float _movementSpeed = 0.05f;
        public MoveDirection lookDirection = MoveDirection.Left;
        public MoveDirection nextDirection = MoveDirection.Still;

        /// <summary>
        /// _health is the real hit points. _displayHealth is the bar value on a 0–40 scale, which
        /// ConstantUpdate moves one step per call toward the real value.
        /// </summary>
        private int _health;
        private int _displayHealth = 40;
        protected float deathAnimation;

        /// <summary>
        /// Called from the base constructor, before any derived constructor body has run, so it can
        /// only rely on field initializers of the subclass.
        /// </summary>
        public abstract void NameMe();

        public abstract void LoadContent(ContentManager content);

        /// <summary>
        /// Runs from Update only while moveDirection is Undecided.
        /// </summary>
        public abstract void ProcessDecision(Player player, List<Enemy> enemies, int[,] tiles);

        /// <summary>
        /// MaximumHealth is virtual and is read here, in the same constructor-time situation as
        /// NameMe. Start is stored without the position clamp.
        /// </summary>
        protected Entity(Point start)
        {
            _health = MaximumHealth;
            _oldPosition = start;
            _newPosition = start;
            NameMe();
        }

        /// <summary>
        /// Blends 60% of a cosine ease-in-out with 40% linear, which keeps f=0 at 0, f=0.5 at 0.5
        /// and f=1 at 1. For f=0.25: 0.6 × 0.146 + 0.4 × 0.25 ≈ 0.188.
        /// </summary>
        private static float EaseFunction(float f)
        {
            return 0.6f * (float)((Math.Cos(f * Math.PI) - 1) / -2) + (1 - 0.6f) * f;
        }

        public Vector2 Position
        {
            get
            {
                // The two weights EaseFunction(1-p) and EaseFunction(p) always add up to 1,
                // because the curve is symmetric. At a tileSize of 30 pixels, tile (2,3)
                // halfway to (3,3) is drawn at (75,90).
                return ((OldPosition.ToVector2() * EaseFunction(1 - MoveProgress)) + (NewPosition.ToVector2() * EaseFunction(MoveProgress))) * tileSize;
            }
        }

        /// <summary>
        /// Floored at 0.05, so an assignment of 0.01 stores 0.05 and progress always advances.
        /// </summary>
        protected float MovementSpeed
        {
            get
            {
                return _movementSpeed;
            }
            set
            {
                _movementSpeed = Math.Max(0.05f, value);
            }
        }

        /// <summary>
        /// Clamped to 0–1, so Update's repeated additions and subtractions stop exactly at the
        /// ends.
        /// </summary>
        public float MoveProgress
        {
            get
            {
                return _moveProgress;
            }
            set
            {
                _moveProgress = MathHelper.Clamp(value, 0, 1);
            }
        }


        /// <summary>
        /// Returns true if this entity can take another turn once it takes a failed action that did not target another entity.
        /// </summary>
        public virtual bool CanRetakeTurn
        {
            get { return false; }
        }

        /// <summary>
        /// Returns true if the entity opens closed doors it runs into.
        /// </summary>
        public virtual bool CanOpenDoors
        {
            get { return false; }
        }

        /// <summary>
        /// Returns true if the entity unlocks locked doors it runs into, using up one of the player's keys.
        /// </summary>
        public virtual bool CanOpenLockedDoors
        {
            get { return false; }
        }

        /// <summary>
        /// Returns true if the entity opens and loots chests it runs into.
        /// </summary>
        public virtual bool CanOpenChests
        {
            get { return false; }
        }

        /// <summary>
        /// Starts a new turn. Clearing the target and the attacked flag lets the next bump attack
        /// again, Undecided makes the next Update call ProcessDecision, and the progress returns to
        /// 0.
        /// </summary>
        public virtual void ResetMoveDirection()
        {
            _attackTarget = null;
            _attacked = false;
            moveDirection = MoveDirection.Undecided;
            MoveProgress = 0;
        }

        /// <summary>
        /// Returns true if other entities collide with this entity.
        /// </summary>
        public virtual bool Collidable
        {
            get { return true; }
        }

        /// <summary>
        /// Used for colliding with other entities. Returns true if this entity can attack other entities.
        /// </summary>
        public virtual bool CanAttack
        {
            get { return true; }
        }

        /// <summary>
        /// Plays the footstep noise when moving, if true
        /// </summary>
        public virtual bool Footsteps
        {
            get { return false; }
        }

        public virtual int MaximumHealth
        {
            get { return 2; }
        }

        public virtual int Health
        {
            get { return _health; }
            // Clamped to 0–MaximumHealth, so a 3-point hit on 2 health leaves 0, not -1.
            set { _health = MathHelper.Clamp(value, 0, MaximumHealth); }
        }

        public int DisplayHealth
        {
            get { return _displayHealth; }
            set { _displayHealth = MathHelper.Clamp(value, 0, 40); }
        }
        /// <summary>
        /// Display value over 40; 20 gives 0.5.
        /// </summary>
        public float PercentHealth
        {
            get { return _displayHealth / 40f; }
        }

        /// <summary>
        /// Alive follows the real health and stops movement as soon as it reaches 0. Dead follows
        /// the bar, so it becomes true only after the bar has drained, up to 40 ConstantUpdate
        /// calls later.
        /// </summary>
        public virtual bool Alive
        {
            get { return Health > 0; }
        }

        public virtual bool Dead
        {
            get { return DisplayHealth <= 0; }
        }

        public virtual int Attack
        {
            get { return 1; }
        }

        /// <summary>
        /// Returns true by default. If false, no health bar is drawn and the tooltip shows "?" instead of the health.
        /// </summary>
        public virtual bool ShowHealthBar
        {
            get { return true; }
        }

        public virtual bool DoesCollision
        {
            get { return true; }
        }

        public virtual bool Retaliates
        {
            get { return false; }
        }

        public virtual bool RetaliateReturnsToStart
        {
            get { return false; }
        }

        private Texture2D _baseSpriteTexture;
        protected Texture2D BaseSpriteTexture
        {
            get { return _baseSpriteTexture; }
            set { _baseSpriteTexture = value; }
        }

        public virtual Texture2D SpriteTexture
        {
            get { return _baseSpriteTexture; }
            set { _baseSpriteTexture = value; }
        }

        //Outlining and drawing texture
        private static Texture2D _barTexture;
        protected static Texture2D shellTexture;
        protected static Effect outlineEffect;
        /// <summary>
        /// Highlight strength passed to the outline shader, raised while the mouse hovers over a
        /// lit entity.
        /// </summary>
        protected float outline;
        /// <summary>
        /// Per-entity render target that DrawFrame fills and Draw blits. It is not assigned in this
        /// class, so a derived class has to create it before drawing.
        /// </summary>
        protected RenderTarget2D frame;

        //Shell effect
        protected static Effect shellEffect;
        protected static Matrix scaleMatrix = Matrix.CreateScale(2f);

        //Graphics Device reference
        protected static GraphicsDevice graphicsDevice;
        protected static Random random = new Random();

        /// <summary>
        /// Must run before any entity draws; it also binds the shell texture to the shell shader
        /// once for all entities.
        /// </summary>
        public static void LoadSharedContent(ContentManager content, GraphicsDevice currentGraphicsDevice)
        {
            _barTexture = content.Load<Texture2D>("Interface/Bar");
            shellTexture = content.Load<Texture2D>("Entities/Shell");
            outlineEffect = content.Load<Effect>("characteroutline");
            shellEffect = content.Load<Effect>("shelleffect");
            shellEffect.Parameters["shellTexture"].SetValue(shellTexture);
            graphicsDevice = currentGraphicsDevice;
        }

        /// <summary>
        /// Shared phase in 0–1; at 0.02 per UpdateSharedContent call, it wraps every 50 calls.
        /// </summary>
        protected static float shellAnimation = 0;

        /// <summary>
        /// Hook called by Update with the tile just switched from a closed chest to an open one.
        /// </summary>
        protected virtual void LootChest(Point chest)
        {
        }

        /// <summary>
        /// The target is recorded while moving, and the flag limits the entity to one hit per move,
        /// because the collision check repeats on every frame after the halfway point.
        /// </summary>
        private Entity _attackTarget;
        private bool _attacked;

        protected Entity AttackTarget
        {
            get { return _attackTarget; }
            set { _attackTarget = value; }
        }

        /// <summary>
        /// Up and down moves leave lookDirection alone, so the sprite keeps facing its last
        /// horizontal direction. Progress starts one speed step in, and footsteps are played at
        /// DistanceToPlayer.
        /// </summary>
        protected void MoveUp()
        {
            moveDirection = MoveDirection.Up;
            _newPosition = _oldPosition + new Point(0, -1);
            MoveProgress = _movementSpeed;
            if (Footsteps) AudioManager.Footsteps(DistanceToPlayer);
        }

        protected void MoveDown()
        {
            moveDirection = MoveDirection.Down;
            _newPosition = _oldPosition + new Point(0, 1);
            MoveProgress = _movementSpeed;
            if (Footsteps) AudioManager.Footsteps(DistanceToPlayer);
        }

        public void MoveLeft()
        {
            moveDirection = MoveDirection.Left;
            lookDirection = MoveDirection.Left;
            _newPosition = _oldPosition + new Point(-1, 0);
            MoveProgress = _movementSpeed;
            if (Footsteps) AudioManager.Footsteps(DistanceToPlayer);
        }

        public void MoveRight()
        {
            moveDirection = MoveDirection.Right;
            lookDirection = MoveDirection.Right;
            _newPosition = _oldPosition + new Point(1, 0);
            MoveProgress = _movementSpeed;
            if (Footsteps) AudioManager.Footsteps(DistanceToPlayer);
        }

        /// <summary>
        /// A standing turn with the target equal to the current tile. It starts at 0.1 and takes
        /// about 18 progress steps, close to the length of a normal move.
        /// </summary>
        public void StayStill()
        {
            moveDirection = MoveDirection.Still;
            _newPosition = _oldPosition;
            MoveProgress = 0.1f;
        }

        /// <summary>
        /// Same as StayStill but starting at 0.9, so the turn ends after about two steps.
        /// </summary>
        public void Skip()
        {
            moveDirection = MoveDirection.Still;
            _newPosition = _oldPosition;
            MoveProgress = 0.9f;
        }

        public virtual void Attacked()
        {

        }

        public virtual void Death()
        {
        }

        /// <summary>
        /// Advances the shared shell animation.
        /// </summary>
        public static void UpdateSharedContent()
        {
            // Subtracting 1 instead of resetting to 0 keeps any overshoot, so the cycle length
            // stays steady.
            shellAnimation += 0.02f;
            if (shellAnimation >= 1) shellAnimation -= 1;
        }

        /// <summary>
        /// Per-frame work that runs whether or not it is this entity's turn: the hover highlight,
        /// the tooltip and the health-bar animation.
        /// </summary>
        public virtual void ConstantUpdate(Player player, List<Enemy> enemies, int[,] tiles, int[,] light, Point mousePosition)
        {
            // The board is drawn at twice the size, so a 30-pixel tile covers a 60-pixel box at
            // Position × 2 in mouse coordinates. The cast happens before the doubling.
            if (new Rectangle((int)Position.X * 2, (int)Position.Y * 2, 60, 60).Contains(mousePosition))
            {
                // The light grid has 2R+1 cells per tile side, where R is RayCastLevel, and this
                // reads the centre cell of the entity's tile. With R = 2, tile column 3 maps to 3
                // × 5 + 2 = 17.
                if (light[_oldPosition.X * (SettingsData.RayCastLevel * 2 + 1) + SettingsData.RayCastLevel, _oldPosition.Y * (SettingsData.RayCastLevel * 2 + 1) + SettingsData.RayCastLevel] > 0)
                {
                    // Rises by 0.12 per call, so from 0 it goes 0.12 … 0.84 and then 0.96, where
                    // it stops because 0.96 is above 0.873. Hovering an unlit entity fades it
                    // slowly, at 0.04 per call, and leaving the entity fades it quickly, at 0.11
                    // per call.
                    if (outline < 0.873) outline += 0.12f;
                }
                else if (outline > 0) outline -= 0.04f;
            }
            else
            {
                if (outline > 0) outline -= 0.11f;
            }

            if (outline < 0) outline = 0;

            // The tooltip shows once outline passes 0.5, which is five hovered calls from 0, and
            // it is anchored at the tile centre (+30 is half of 60).
            if (outline > 0.5) Tooltip.Render(new Point((int)(Position.X * 2 + 30), (int)(Position.Y * 2 + 30)), name + "\n" + (ShowHealthBar ? Health.ToString() : "?") + " HP\n" + description);

            // The target bar value uses integer division: 1 health of 2 gives 20, and 1 health of
            // 3 gives 13. The bar moves one unit per call toward it.
            if (_displayHealth < 40 * _health / MaximumHealth)
            {
                _displayHealth++;
            }
            else if (_displayHealth > 40 * _health / MaximumHealth)
            {
                _displayHealth--;
            }
        }

        /// <summary>
        /// Called once per frame to have the Entity decide and animate its move.
        /// </summary>
        public virtual bool Update(Player player, List<Enemy> enemies, int[,] tiles)
        {
            // Update returns false while deciding or animating, and true once the move has arrived
            // or the entity is no longer Alive. The call that runs ProcessDecision returns without
            // advancing, so choosing costs one frame.
            bool doStep = true;

            if (Alive)
            {
                if (moveDirection == MoveDirection.Undecided)
                {
                    ProcessDecision(player, enemies, tiles);
                    return false;
                }
                // Advances and checks collisions until progress reaches 1 or a collision is
                // confirmed.
                if (!_moveFailed && MoveProgress < 1)
                {
                    MoveProgress += _movementSpeed;

                    bool collide = false;
                    // Tile values above 1 block, except 6, so 0, 1 and 6 are walkable. Opened
                    // doors become 1, but opened chests become 4 and keep blocking.
                    collide |= tiles[NewPosition.X, NewPosition.Y] > 1 & !(tiles[NewPosition.X, NewPosition.Y] == 6); //6 can be passed through
                    // doStep is always true, so a non-player entity heading into the player's
                    // standing tile always collides and targets the player.
                    if (this != player && player.OldPosition == _newPosition)
                    {
                        collide |= doStep;
                        _attackTarget = player;
                    }
                    foreach (Enemy e in enemies)
                    {
                        if (this != e)
                        {
                            // Other enemies block both where they stand and where they are
                            // heading, so two entities cannot enter the same tile in one turn.
                            // Only the player records a living enemy as a target; enemies never
                            // attack each other here.
                            if (e.OldPosition == _newPosition || e.NewPosition == _newPosition)
                            {
                                // A non-collidable enemy does not block, although the player may
                                // still record it as a target.
                                collide |= e.Collidable;

                                if (this == player && e.Health > 0)
                                {
                                    _attackTarget = e;
                                }
                            }
                        }
                    }

                    // Collisions take effect only after the halfway point, so the entity visibly
                    // moves halfway, then the bump is resolved and it bounces back. The branches
                    // are exclusive, and an attack takes priority over any tile effect.
                    if (MoveProgress > 0.5f & collide)
                    {
                        _moveFailed = true;
                        if (_attackTarget != null && !_attacked && CanAttack)
                        {
                            _attacked = true;
                            _attackTarget.Health -= Attack;
                            _attackTarget.Attacked();
                            if (_attackTarget.Retaliates)
                            {
                                Health = Health - 1; //Take extra damage if the target retaliates
                                if (_attackTarget.RetaliateReturnsToStart)
                                {
                                    player.ReturnToStart(enemies);
                                }
                            }
                        }
                        else if (tiles[NewPosition.X, NewPosition.Y] == 2) //If collision with closed door...
                        {
                            if (CanOpenDoors)
                                tiles[NewPosition.X, NewPosition.Y] = 1; //Open the door

                            AudioManager.DoorCollide();
                        }
                        else if (CanOpenLockedDoors && tiles[NewPosition.X, NewPosition.Y] == 7)
                        {
                            // Unlocks the door, turns the tile into open floor and plays the
                            // unlock sound; the entity still bounces back this turn.
                            player.ConsumeKey();
                            tiles[NewPosition.X, NewPosition.Y] = 1; //Unlock the door
                            AudioManager.Unlock();
                        }
                        else if (CanOpenChests && tiles[NewPosition.X, NewPosition.Y] == 5) //Chest
                        {
                            // The chest becomes tile 4 before LootChest runs, so the loot is taken
                            // only once.
                            tiles[NewPosition.X, NewPosition.Y] = 4; //Open the chest
                            LootChest(NewPosition);
                            AudioManager.Unlock();
                        }
                        else if (DoesCollision && moveDirection != MoveDirection.Still)
                        {
                            // Bumps during a standing turn make no sound.
                            AudioManager.WallCollide(DistanceToPlayer);
                        }
                    }
                }
                else if (_moveFailed) //Animating the return to arrival
                {
                    // Runs progress back toward 0 at the same speed as the forward move. For the
                    // player, each frame of the bounce also calls the ScreenRenderTarget2D shift
                    // that matches the move direction.
                    if (DoesCollision & MoveProgress > 0)
                    {
                        MoveProgress -= _movementSpeed;
                        if (this == player)
                        {
                            if (moveDirection == MoveDirection.Up)
                            {
                                ScreenRenderTarget2D.ShiftUp();
                            }
                            else if (moveDirection == MoveDirection.Down)
                            {
                                ScreenRenderTarget2D.ShiftDown();
                            }
                            else if (moveDirection == MoveDirection.Left)
                            {
                                ScreenRenderTarget2D.ShiftLeft();
                            }
                            else if (moveDirection == MoveDirection.Right)
                            {
                                ScreenRenderTarget2D.ShiftRight();
                            }
                        }
                    }
                    else if (!DoesCollision) //If the entity can't collide with things, just go back to the board without waiting to "arrive"
                    {
                        // With progress set to 1 and NewPosition left as the target, the next
                        // call's arrival step puts the entity onto the blocked tile without a
                        // bounce.
                        if (_attackTarget == player)
                            player.ReturnToStart(enemies);
                        _moveFailed = false;
                        _moveProgress = 1;
                    }
                    else //Then confirm collision
                    {
                        _moveFailed = false;
                        _moveProgress = 1;
                        // The target is reset to the start tile, so the arrival step on the next
                        // call leaves the entity where it began.
                        _newPosition = _oldPosition;
                        // An entity that may retry after a plain bump is sent back to
                        // ProcessDecision on the next call instead of ending its turn.
                        if (CanRetakeTurn && _attackTarget == null)
                        {
                            moveDirection = MoveDirection.Undecided;
                        }
                    }
                }
                else //Otherwise, you've "arrived" - finish movement and reset movment state and return to the board.
                {
                    // Commits the move. The caller sees true and can start the next turn with
                    // ResetMoveDirection.
                    _oldPosition = _newPosition;
                    return true;
                }
            }
            else
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Pairs with DrawFrameEnd. This calls Begin itself, so the caller's SpriteBatch must not
        /// already be inside a Begin/End block.
        /// </summary>
        protected void DrawFrameBegin(SpriteBatch spriteBatch)
        {
            graphicsDevice.SetRenderTarget(frame);
            graphicsDevice.Clear(Color.Transparent);
            // Immediate sort mode makes the shader pass applied below take effect on the draws
            // that follow. Point sampling keeps the pixel art sharp.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, SamplerState.PointClamp, null, null, null);
            outlineEffect.Parameters["outlineAmount"].SetValue(outline);
            outlineEffect.Parameters["width"].SetValue(SpriteTexture.Width);
            outlineEffect.Parameters["height"].SetValue(SpriteTexture.Height);
            outlineEffect.Techniques[0].Passes[0].Apply();
        }

        protected void DrawFrameEnd(SpriteBatch spriteBatch)
        {
            outlineEffect.Parameters["outlineAmount"].SetValue(0f);
            outlineEffect.Techniques[0].Passes["Off"].Apply();
            spriteBatch.End();
            // Restores the screen target so that later drawing goes to the shared screen rather
            // than this entity's frame.
            graphicsDevice.SetRenderTarget(ScreenRenderTarget2D.Get());
        }

        /// <summary>
        /// Must run before Draw in each frame, or Draw shows the previous frame's image.
        /// </summary>
        public virtual void DrawFrame(SpriteBatch spriteBatch)
        {
            DrawFrameBegin(spriteBatch);
            // Only the first 30×30 cell is drawn, flipped for Right. A lookDirection other than
            // Left or Right draws nothing, but this class only assigns Left or Right.
            if (lookDirection == MoveDirection.Left)
            {
                spriteBatch.Draw(SpriteTexture, Vector2.Zero, new Rectangle(0, 0, 30, 30), Color.White);
            }
            else if (lookDirection == MoveDirection.Right)
            {
                spriteBatch.Draw(SpriteTexture, Vector2.Zero, new Rectangle(0, 0, 30, 30), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.FlipHorizontally, 0f);
            }
            DrawFrameEnd(spriteBatch);
        }

        public virtual void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(frame, Position, Color.White);
            if (ShowHealthBar)
                DrawHealthBar(spriteBatch);
        }

        protected void DrawHealthBar(SpriteBatch spriteBatch)
        {
            // Each bar size has its own 5-pixel row in the bar texture, picked by MaximumHealth.
            // The green width grows from 1 pixel at 0 to the whole 22-pixel red width at 40.
            spriteBatch.Draw(_barTexture, Position + new Vector2(4, -3), new Rectangle(0, 5 * (MaximumHealth - 1), 22, 5), new Color(205, 0, 0, 255)); //Red background
            // At a display value of 20, the green width is 1 + 20 × 21 / 40 = 11 pixels.
            spriteBatch.Draw(_barTexture, Position + new Vector2(4, -3), new Rectangle(0, 5 * (MaximumHealth - 1), (1 + _displayHealth * 21 / 40), 5), new Color(50, 255, 50, 255)); //Green foreground
        }

        public virtual void DrawOver(SpriteBatch spriteBatch)
        {
        }


        /// <summary>
        /// Divides the footstep and wall-bump volumes; the default of 1 plays them at full setting
        /// volume.
        /// </summary>
        public virtual float DistanceToPlayer
        {
            get { return 1; }
        }
    }
}
