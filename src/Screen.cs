/*
 * Base for the game's screens: GameMain calls Initialize and LoadContent when switching, Update on
 * active frames to get a SystemCommand, and Draw inside a begun SpriteBatch.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace DarkHeartDungeon
{
    public abstract class Screen
    {
        protected static GraphicsDevice graphicsDevice;
        
        public abstract void Initialize();
        public abstract void LoadContent(ContentManager content);
        public abstract SystemCommand Update();
        public abstract void Draw(SpriteBatch spriteBatch);
    }
}
