using System.IO;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DarkHeartDungeon
{
    /// <summary>
    /// One entry of the campaign's floor list. The constructor only keeps the file name; the
    /// floor is read by ReloadLevel.
    /// </summary>
    public abstract class Floor
    {
        protected string fileName;

        protected Floor(string name)
        {
            fileName = name;
        }

        public abstract void ReloadLevel();
        protected abstract void LoadHeader(StreamReader stream);
        protected abstract void LoadData();
        public abstract bool ContentLoaded { get; }
        public abstract void LoadContent(ContentManager content);
        public abstract void Update();
        public abstract bool FloorComplete();
        public abstract void Draw(SpriteBatch spriteBatch, int fadeIn);

        public virtual void UpdateLight() { }

        public virtual bool GameOver()
        {
            return false;
        }
    }
}
