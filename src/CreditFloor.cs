/*
 * Turns a floor into a credits screen. Fifteen text lines are read from the level header. The
 * player is kept at full health and invulnerable every frame. The lines are drawn with the title
 * alpha, so they fade and slide in together.
 */
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DarkHeartDungeon
{
    public class CreditFloor : BasicFloor
    {
        string[] credits;

        protected override bool PlayerInvincible { get { return true; } }

        public CreditFloor(string name)
            : base(name)
        {

        }

        protected override void LoadHeader(StreamReader stream)
        {
            // Exactly fifteen lines are read, whatever else the header holds.
            credits = new string[15];
            for (int c = 0; c < 15; c++)
            {
                string word = stream.ReadLine();
                credits[c] = word;
            }
        }

        public override void Update()
        {
            base.Update();
            player.Health = player.MaximumHealth;
            player.Invulnerable = true; 
        }

        public override void DrawTitleContent(SpriteBatch spriteBatch, int alpha)
        {
            // The heading uses the big font. Integer division shifts x from 63 at alpha 0 to 12 at
            // alpha 255.
            spriteBatch.DrawString(bigFont, credits[0], new Vector2(12 + ((255 - alpha) / 5), 12), new Color(255, 255, 255, alpha));
            for (int c = 1; c < credits.Length; c++)
            {
                // Rows sit 28 pixels apart, starting at y = 50 for c = 1.
                spriteBatch.DrawString(gameFont, credits[c], new Vector2(22 + ((255 - alpha) / 5), 22 + (c * 28)), new Color(255, 255, 255, alpha));
            }
        }
    }
}
