/*
 * Turns the spider enemy into boss eggs that hatch in waves. While vulnerable is false, a
 * BossSpider is an egg: it stays alive, shows no health bar, draws a single egg cell, never moves
 * and carries a fixed name. SpiderBossManager waits until no hatched spider is alive, discards the
 * dead ones and hatches the next wave. Each hatchling gets full health and a fresh profile from
 * NameMe.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace DarkHeartDungeon
{
    public class BossSpider : Spider
    {
        protected Texture2D alternativeTexture;
        /// <summary>
        /// Hatched flag; SpiderBossManager sets it, and the overrides below branch on it.
        /// </summary>
        public bool vulnerable = false;
        public BossSpider(Point start) : base(start)
        {
        }
        /// <summary>
        /// The manager calls this again right after hatching, so the egg title is replaced by a
        /// random spider profile.
        /// </summary>
        public override void NameMe()
        {
            if (vulnerable)
                base.NameMe();
            else
            {
                name = "Spider Egg";
                description = "How... how big was the mother...?";
            }
        }
        #region Update

        public override bool ShowHealthBar
        {
            get { return vulnerable; }
        }

        public override bool Alive
        {
            get
            {
                if (vulnerable)
                    return base.Alive;
                else
                    return true;
            }
        }

        public override void LoadContent(ContentManager content)
        {
            base.LoadContent(content);
            alternativeTexture = content.Load<Texture2D>("Entities/SpiderEgg");
        }

        /// <summary>
        /// Eggs read from the egg sheet loaded in LoadContent; hatched spiders use the normal
        /// spider sheet.
        /// </summary>
        public override Texture2D SpriteTexture
        {
            get
            {
                if (!vulnerable)
                    return alternativeTexture;
                else
                    return base.SpriteTexture;
            }
        }

        public override void ProcessDecision(Player player, List<Enemy> enemies, int[,] tiles)
        {
            if (vulnerable)
                base.ProcessDecision(player, enemies, tiles);
            else
            {
                // An egg records Still and skips its decision, so it holds its tile.
                moveDirection = MoveDirection.Still;
                Skip();
            }
        }

        #endregion Update

        #region Draw

        public override void DrawFrame(SpriteBatch spriteBatch)
        {
            if (vulnerable)
                base.DrawFrame(spriteBatch);
            else
            {
                DrawFrameBegin(spriteBatch);

                spriteBatch.Draw(SpriteTexture, Vector2.Zero, new Rectangle(0, 0, 30, 30), Color.White);

                DrawFrameEnd(spriteBatch);
            }
        }

        #endregion
    }

    public class SpiderBossManager : BossManager
    {
        public List<BossSpider> bossSpiders;
        Random random;

        public SpiderBossManager()
        {
            bossSpiders = new List<BossSpider>();
            random = new Random();
        }
        public override void Update()
        {
            // A wave is over only when no spider is both hatched and alive; eggs always count as
            // alive.
            bool isAliveAndVulnerable = false;
            for (int i = 0; i < bossSpiders.Count; i++)
                isAliveAndVulnerable |= (bossSpiders[i].Alive && bossSpiders[i].vulnerable);

            if (!isAliveAndVulnerable)
            {
                // Walks backwards so RemoveAt does not shift indices still to be visited. Only
                // hatched spiders can be dead here, so every survivor is an unhatched egg.
                for (int i = bossSpiders.Count - 1; i >= 0; i--)
                {
                    if (!bossSpiders[i].Alive)
                        bossSpiders.RemoveAt(i);
                }

                // Hatches three distinct spiders at once; fewer than three left hatch together.
                if (bossSpiders.Count >= 3)
                {
                    int r = random.Next(bossSpiders.Count), t = random.Next(bossSpiders.Count), q = random.Next(bossSpiders.Count);

                    // Rerolls until the three indices differ. Example with five eggs: r = 2, t =
                    // 2, q = 4 rerolls t until it is not 2, say 4, then rerolls q until it is
                    // neither 2 nor 4.
                    while (t == r)
                        t = random.Next(bossSpiders.Count);

                    while (q == r || q == t)
                        q = random.Next(bossSpiders.Count);

                    bossSpiders[r].vulnerable = true;
                    bossSpiders[r].Health = bossSpiders[r].MaximumHealth;
                    bossSpiders[r].NameMe();

                    bossSpiders[t].vulnerable = true;
                    bossSpiders[t].Health = bossSpiders[t].MaximumHealth;
                    bossSpiders[t].NameMe();

                    bossSpiders[q].vulnerable = true;
                    bossSpiders[q].Health = bossSpiders[q].MaximumHealth;
                    bossSpiders[q].NameMe();
                }
                else
                {
                    // With one or two eggs left, all of them hatch; with none, the loop does
                    // nothing and Active turns false.
                    for (int i = 0; i < bossSpiders.Count; i++)
                    {
                        bossSpiders[i].vulnerable = true;
                        bossSpiders[i].Health = bossSpiders[i].MaximumHealth;
                        bossSpiders[i].NameMe();
                    }
                }
            }
        }
        public override bool Active
        {
            get
            {
                return bossSpiders.Count > 0;
            }
        }
    }
}
