/*
 * Top-level game loop. It asks for a 1280x720 back buffer, holds the title screen (state 0) and
 * the game screen (state 1), updates the active one, and acts on the SystemCommand it returns.
 * Each frame the screen draws into the shared off-screen target, and that image is then drawn to
 * the back buffer with ScreenRenderTarget2D's offset and rotation.
 */
#region Using Statements
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace DarkHeartDungeon
{
    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    public class GameMain : Microsoft.Xna.Framework.Game
    {
        #region Fields

        GraphicsDeviceManager graphics;
        private List<Screen> screens;
        private ContentManager content;
        private int state;

        #endregion

        #region Initialization

        public GameMain()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
        }

        protected override void Initialize()
        {
            // A private ContentManager lets content.Unload release everything loaded through it
            // when play returns to the title.
            content = new ContentManager(Services);

            // The render target is created before any screen can draw or call Get.
            ScreenRenderTarget2D.Initialize(graphics.GraphicsDevice);

            screens = new List<Screen>();
            screens.Add(new TitleScreen());
            screens.Add(new GameScreen());

            state = 0;

            base.Initialize();
        }

        protected override void LoadContent()
        {
            Services.AddService(typeof(GraphicsDeviceManager), graphics);

            // Only the title screen loads content here; the game screen loads on GoToGameScreen.
            screens[0].LoadContent(content);
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // InputManager.Update runs before the screen reads input, and AfterUpdate runs after
            // all handling.
            InputManager.Update();

            SystemCommand cmd = screens[state].Update();

            if (cmd == SystemCommand.Exit)
                Exit();
            else if (cmd == SystemCommand.GoToGameScreen)
            {
                // Every entry into the game screen runs Initialize and then LoadContent, in that
                // order, rebuilding floors from the save.
                state = 1;
                screens[state].Initialize();
                screens[state].LoadContent(content);
            }
            else if (cmd == SystemCommand.GoToTitleScreen)
            {
                content.Unload();
                state = 0;
            }
            else if (cmd == SystemCommand.LoadContent)
                screens[state].LoadContent(content);

            // Screen motion advances once per update, not per draw.
            ScreenRenderTarget2D.Update();
            MusicManager.Update();

            InputManager.AfterUpdate();

            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // The screen draws into the off-screen target first, and the result is then copied to
            // the back buffer.
            RenderTarget2D temp = ScreenRenderTarget2D.Get();

            graphics.GraphicsDevice.SetRenderTarget(temp);
            graphics.GraphicsDevice.Clear(Color.Black);

            // A new SpriteBatch is created on every frame and disposed at its end.
            SpriteBatch spriteBatch = new SpriteBatch(graphics.GraphicsDevice);
            spriteBatch.Begin();

            screens[state].Draw(spriteBatch);

            spriteBatch.End();

            graphics.GraphicsDevice.SetRenderTarget(null);
            graphics.GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin();
            // With origin (640, 360), any shake rotation pivots on the middle of the 1280x720
            // image.
            spriteBatch.Draw(temp, new Vector2(ScreenRenderTarget2D.XOffset, ScreenRenderTarget2D.YOffset), 
                new Rectangle(0, 0, 1280, 720), Color.White,ScreenRenderTarget2D.Rotation,new Vector2(640,360),1.0f,SpriteEffects.None,0);
            spriteBatch.End();
            spriteBatch.Dispose();
            base.Draw(gameTime);
        }

        #endregion
    }
}
