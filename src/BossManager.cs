/*
 * Base for boss logic: subclasses supply Update, and Active is false unless overridden.
 */
using Microsoft.Xna.Framework.Graphics;

namespace DarkHeartDungeon
{
    public abstract class BossManager
    {
        public abstract void Update();

        public virtual bool Active
        {
            get { return false; }
        }
    }
}
