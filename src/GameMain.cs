/*
 * Hosts the game loop. The constructor sets a 1280x720 back buffer and binds ScreenHelper to the
 * window. Initialize builds the two screens and starts the first one, and LoadContent loads the
 * font, hands the graphics device to static helpers and loads screen and audio content. Each
 * Update polls ControlHelper first so the screen sees this frame's input, applies any pending
 * fullscreen toggle, then runs the current screen and acts on the SystemCommand it returns. Draw
 * renders the screen into an off-screen render target, then stretches that target onto the window
 * with the offset and rotation kept by ScreenRenderTarget2D.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace DarkHeartDungeon
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class GameMain : Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        Matrix scaleMatrix;
        
        /// <summary>
        /// Index 0 is the title screen and index 1 the game screen, matching the commands handled
        /// in Update; currentScreen starts at 0, so the title screen runs first.
        /// </summary>
        Screen[] screens;
        int currentScreen;
        
        SpriteFont gameFont;
        int[] fpsTimeBuffer; int fpsCounter;
        
        public GameMain()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            // Applying here puts the 1280x720 back buffer in effect before Initialize and
            // LoadContent run.
            graphics.ApplyChanges();
            
            Window.AllowUserResizing = true;
            IsMouseVisible = false;
            
            // Bound here so ScreenHelper already has the window when ControlHelper.Update first
            // scales the mouse position.
            ScreenHelper.Bind(graphics, Window);
        }
        
        protected override void Initialize()
        {
            // Doubles every screen coordinate inside the 1280x720 target, so screens draw in a
            // 640x360 space; a sprite at (100, 50) lands at (200, 100).
            scaleMatrix = Matrix.CreateScale(2.0f);
            
            screens = new Screen[]{new TitleScreen(), new GameScreen()};
            // Only the starting screen is set up here; the other one is initialized when a command
            // switches to it.
            screens[currentScreen].Initialize();
            // The render target must exist before the first Draw, which asks ScreenRenderTarget2D
            // for it.
            ScreenRenderTarget2D.Initialize(graphics.GraphicsDevice);
            
            base.Initialize();
        }
        
        protected override void LoadContent()
        {
            gameFont = Content.Load<SpriteFont>("Interface/GameFont");
            fpsTimeBuffer = new int[10];
            spriteBatch = new SpriteBatch(GraphicsDevice);
            
            BasicFloor.BindGraphicsDevice(graphics.GraphicsDevice);
            TitleScreen.BindGraphicsDevice(graphics.GraphicsDevice);
            
            // The static bindings above run before the current screen loads its content.
            screens[currentScreen].LoadContent(Content);
            MusicManager.LoadContent(Content);
            AudioManager.LoadContent(Content);
        }

        protected override void UnloadContent()
        {
            MusicManager.FullStop();
            MusicManager.Dispose();
        }
        
        protected override void Update(GameTime gameTime)
        {
            ControlHelper.Update();
            
            // Reading FullscreenChanged clears the flag, so each change is applied once.
            if(SettingsData.FullscreenChanged)
            {
                graphics.IsFullScreen = SettingsData.Fullscreen;
                graphics.ApplyChanges();
            }
            
            // With the window inactive and RunInBackground off, the screen, sound and music
            // freeze, but controls and the render target still update below.
            if(IsActive || SettingsData.RunInBackground)
            {
                SystemCommand command = screens[currentScreen].Update();
                AudioManager.Update();
                MusicManager.Update();
                
                if(command == SystemCommand.GoToTitleScreen)
                {
                    // A switch re-runs Initialize, LoadContent and one Update on the new screen
                    // within this frame; the command from that extra Update is not acted on.
                    currentScreen = 0;
                    screens[currentScreen].Initialize();
                    screens[currentScreen].LoadContent(Content);
                    screens[currentScreen].Update();
                }
                else if(command == SystemCommand.GoToGameScreen)
                {
                    currentScreen = 1;
                    screens[currentScreen].Initialize();
                    screens[currentScreen].LoadContent(Content);
                    screens[currentScreen].Update();
                }
                else if(command == SystemCommand.LoadContent)
                {
                    // Reloads the current screen's content without reinitializing it.
                    screens[currentScreen].LoadContent(Content);
                }
                else if(command == SystemCommand.Exit)
                {
                    // Music is stopped before Exit so it halts with the game.
                    MusicManager.FullStop();
                    Exit();
                }
            }
            
            // Runs every frame, even while the screen is frozen.
            ScreenRenderTarget2D.Update();
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.SetRenderTarget(ScreenRenderTarget2D.Get());
            GraphicsDevice.Clear(Color.Black);
            
            // PointClamp samples nearest pixels, so the 2x scale keeps sharp pixel edges.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.PointClamp, null, null, null, scaleMatrix);
            screens[currentScreen].Draw(spriteBatch);
            spriteBatch.End();
            
            GraphicsDevice.SetRenderTarget(null);
			// Second pass: switch back to the window's back buffer.
			GraphicsDevice.Clear(Color.Black);
            
            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null , null);
			// The destination sits at the viewport centre plus the offsets and has the viewport's
			// size, while the origin (640, 360) is the target's centre, so rotation pivots there;
			// with a 1920x1080 viewport and zero offsets the target fills the window from (0, 0).
			spriteBatch.Draw(
                ScreenRenderTarget2D.Get(), 
                new Rectangle(
                    GraphicsDevice.Viewport.Width / 2 + ScreenRenderTarget2D.XOffset, 
                    GraphicsDevice.Viewport.Height / 2 + ScreenRenderTarget2D.YOffset, 
                    GraphicsDevice.Viewport.Width, 
                    GraphicsDevice.Viewport.Height), 
                new Rectangle(0, 0, 1280, 720), //this is the render target
                Color.White, ScreenRenderTarget2D.Rotation, new Vector2(640, 360), 
                SpriteEffects.None, 0);
			spriteBatch.End();
            
            base.Draw(gameTime);
        }
    }
}
