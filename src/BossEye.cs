/*
 * Turns the eye enemy into boss pieces that are fought one at a time. A BossEye stays alive, hides
 * its health bar and shows a red iris until it is marked vulnerable. EyeBossManager arms the first
 * eye in its list, removes it once it is dead, and on each arming widens every remaining eye's
 * decision roll.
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
    public class BossEye : Eye
    {
        /// <summary>
        /// While false, Alive reports true regardless of health, so the eye cannot die.
        /// </summary>
        private bool vulnerable;
        public bool Vulnerable
        {
            get { return vulnerable; }
            set { vulnerable = value; }
        }
        public BossEye(Point start)
            : base(start)
        {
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
        }

        protected override Color EyeColor
        {
            get
            {
                if (!vulnerable)
                    return new Color(235, 0, 0, 255);
                else
                    return base.EyeColor;
            }
        }

        #endregion
    }

    public class EyeBossManager : BossManager
    {
        public List<BossEye> bossEyes;
        Random random;

        public EyeBossManager()
        {
            bossEyes = new List<BossEye>();
            random = new Random();
        }
        /// <summary>
        /// Works only on the list head. Example: the head is not yet vulnerable and three eyes sit
        /// at level 12. The head is armed at full health, all three rise to 13, and one random eye
        /// rises to 15. That eye now path-finds on rolls 11 to 14, four of fifteen, instead of one
        /// of twelve. After the head dies it is removed, and the next head is armed on the
        /// following call.
        /// </summary>
        public override void Update()
        {
            if (bossEyes.Count > 0)
            {
                if (bossEyes[0].Vulnerable)
                {
                    if (!bossEyes[0].Alive)
                    {
                        bossEyes.RemoveAt(0);
                    }
                }
                else
                {
                    bossEyes[0].Vulnerable = true;
                    bossEyes[0].Health = bossEyes[0].MaximumHealth;
                    for (int i = 0; i < bossEyes.Count; i++)
                    {
                        bossEyes[i].intelligenceLevel++;
                    }
                    int r = random.Next(bossEyes.Count);
                    bossEyes[r].intelligenceLevel += 2;
                }
            }
        }
        public override bool Active
        {
            get
            {
                return bossEyes.Count> 0;
            }
        }
    }
}
