/*
 * Defines a wraith enemy whose visibility follows the light around it, plus its boss variant and a
 * boss manager for it. Each ConstantUpdate samples the light grid at the wraith's tile into a
 * 36-slot ring buffer, and the average of those samples drives both the three layer alphas and the
 * hover outline. DrawFrame then layers the three texture columns into the frame render target that
 * Draw puts on screen. A dead wraith fades its layers back in one at a time. BossWraith reuses all
 * of this but always reports Alive, shows no health bar and is drawn through the shell effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO;

namespace DarkHeartDungeon
{
    public class Wraith : Enemy
    {
        /// <summary>
        /// Ring buffer of the last 36 light samples. It starts all zero, so a new wraith reads as
        /// fully dark until the buffer fills.
        /// </summary>
        private int[] lightValues;
        private int lightIndex;
        /// <summary>
        /// Opacity of the three sprite layers, from 0 to 255. Each layer steps by 17 while the
        /// wraith is alive (15 steps end to end) and by 51 after death. Index 0 is the layer drawn
        /// from the texture's left column.
        /// </summary>
        private int[] alpha;

        public Wraith(Point start)
            : base(start)
        {
            lightValues = new int[36];
            lightIndex = 0;
            alpha = new int[3];
        }

        public override void NameMe()
        {
            String[] profiles = new String[0];

            using (StreamReader sr = new StreamReader(TitleContainer.OpenStream("Profiles/Wraiths/ProfileList.txt")))
            {
                // The profile list has one name per CRLF-separated line, and blank entries are
                // dropped.
                profiles = sr.ReadToEnd().Split(new String[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            }

            // With an empty list Next returns 0, and the profiles[0] lookup below throws.
            int index = Entity.random.Next(profiles.Length);
            using (StreamReader sr = new StreamReader(TitleContainer.OpenStream("Profiles/Wraiths/" + profiles[index] + ".txt")))
            {
                // A profile holds the name on its first line and the description on its second. A
                // third line, if present, is joined to the description after a newline, and any
                // later lines are ignored.
                name = sr.ReadLine();
                description = sr.ReadLine();
                if (!sr.EndOfStream)
                {
                    description += "\n" + sr.ReadLine();
                }
            }
        }

        public override int MaximumHealth { get { return 1; } }

        public override bool Retaliates { get { return true; } }

        /// <summary>
        /// Integer mean of the 36 samples, so the wraith lags behind changes in the light. After a
        /// jump from 0 to a steady 200, it reads 12*200/36 = 66 after twelve samples and 72 after
        /// thirteen.
        /// </summary>
        private int LightValue
        {
            get
            {
                int sum = lightValues[0];
                for (int k = 1; k < 36; k++)
                {
                    sum += lightValues[k];
                }
                return sum / 36;
            }
        }

        public override void Attacked()
        {
            AudioManager.WraithDeath();
            base.Attacked();
        }

        public override void LoadContent(ContentManager Content)
        {
            SpriteTexture = Content.Load<Texture2D>("Entities/WraithEyes");
            frame = new RenderTarget2D(Entity.graphicsDevice, 30, 30);
        }

        public override void ProcessDecision(Player player, List<Enemy> enemies, int[,] tiles)
        {
            // The wraith spends every turn skipping.
            Skip();
        }

        public override void ConstantUpdate(Player player, List<Enemy> enemies, int[,] tiles, int[,] light, Point mousePosition)
        {
            // The light grid has 2R+1 cells per tile side (R is SettingsData.RayCastLevel), and
            // adding R picks the middle cell. With R = 2, tile (3, 4) reads cell (17, 22).
            lightValues[lightIndex] = light[OldPosition.X * (2 * SettingsData.RayCastLevel + 1) + SettingsData.RayCastLevel, OldPosition.Y * (2 * SettingsData.RayCastLevel + 1) + SettingsData.RayCastLevel];
            lightIndex = (lightIndex + 1) % 36;
            // The 60 by 60 hover box sits at twice Position, the same doubling the tooltip anchor
            // below uses.
            Rectangle tooltipRect = new Rectangle((int)(Position.X) * 2, (int)(Position.Y) * 2, 60, 60);
            if (tooltipRect.Contains(mousePosition))
            {
                // The outline grows only while the average light is between 1 and 132. Growth
                // stops once the outline passes 0.873, so from 0 it climbs by 0.12 per frame and
                // stops at 0.96 after eight frames.
                if (LightValue < 133 && LightValue > 0)
                {
                    if (outline < 0.873f)
                    {
                        outline += 0.12f;
                    }
                }
                else
                {
                    if (outline > 0.0f)
                    {
                        outline -= 0.04f;
                    }
                }
            }
            else
            {
                if (outline > 0.0f)
                {
                    outline -= 0.11f;
                }
            }
            // The fixed decrements can overshoot below zero, for example 0.96 minus 0.11 nine
            // times, so the value is clamped.
            if (outline < 0.0f)
            {
                outline = 0.0f;
            }
            // Past 0.5 the tooltip shows name, health and description, anchored at the centre of
            // the hover box.
            if (outline > 0.5f)
            {
                Tooltip.Render(new Point((int)(Position.X * 2f + 30.0f), (int)(Position.Y * 2f + 30.0f)), name + "\n" + Health + " HP\n" + description);
            }
            if (Alive)
            {
                // Each brighter band hides one more layer. Below 67 all three fade in, below 100
                // layer 0 fades out, below 133 layers 0 and 1 fade out, and from 133 up all three
                // fade out, so the wraith shows in darkness and vanishes in bright light.
                if (LightValue < 67)
                {
                    if (alpha[0] < 255) alpha[0] += 17;
                    if (alpha[1] < 255) alpha[1] += 17;
                    if (alpha[2] < 255) alpha[2] += 17;
                }
                else if (LightValue < 100)
                {
                    if (alpha[0] > 0) alpha[0] -= 17;
                    if (alpha[1] < 255) alpha[1] += 17;
                    if (alpha[2] < 255) alpha[2] += 17;
                }
                else if (LightValue < 133)
                {
                    if (alpha[0] > 0) alpha[0] -= 17;
                    if (alpha[1] > 0) alpha[1] -= 17;
                    if (alpha[2] < 255) alpha[2] += 17;
                }
                else
                {
                    if (alpha[0] > 0) alpha[0] -= 17;
                    if (alpha[1] > 0) alpha[1] -= 17;
                    if (alpha[2] > 0) alpha[2] -= 17;
                }
            }
            else
            {
                // After death the layers come back one at a time: layer 2 first, then 1, then 0,
                // each stepping by 51.
                if (alpha[2] < 255) alpha[2] += 51;
                else if (alpha[1] < 255) alpha[1] += 51;
                else if (alpha[0] < 255) alpha[0] += 51;
            }
        }

        public override bool Update(Player player, List<Enemy> enemies, int[,] tiles)
        {
            return base.Update(player, enemies, tiles);
        }

        public override void DrawFrame(SpriteBatch spriteBatch)
        {
            DrawFrameBegin(spriteBatch);
            // k walks the texture columns right to left: column 60 uses alpha[2], column 30 uses
            // alpha[1] and column 0 uses alpha[0].
            for (int k = 0; k < 3; k++)
            {
                // The outline shader is set up only for a visible layer, and only once the outline
                // is past 0.1.
                if (outline > 0.1f && alpha[2 - k] > 0)
                {
                    Entity.outlineEffect.Parameters["outlineAmount"].SetValue(outline);
                    Entity.outlineEffect.Parameters["width"].SetValue(SpriteTexture.Width);
                    Entity.outlineEffect.Parameters["height"].SetValue(SpriteTexture.Height);
                    Entity.outlineEffect.Techniques[0].Passes[0].Apply();
                }
                spriteBatch.Draw(SpriteTexture, Vector2.Zero, new Rectangle(60 - 30 * k, 0, 30, 30), new Color(255, 255, 255, alpha[2 - k]));
                // The reset runs after every layer, whether or not the outline was applied,
                // leaving the effect off between draws.
                Entity.outlineEffect.Parameters["outlineAmount"].SetValue(0f);
                Entity.outlineEffect.Techniques[0].Passes["Off"].Apply();
            }
            DrawFrameEnd(spriteBatch);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // The health bar is drawn only when Alive is false, so BossWraith, which always
            // reports Alive, never draws one here.
            if (!Alive)
            {
                DrawHealthBar(spriteBatch);
            }
            // When RetaliateReturnsToStart is true (always for BossWraith), the frame is drawn
            // through the shell effect using the shared shellAnimation value, and the effect is
            // switched off again afterwards.
            if (RetaliateReturnsToStart)
            {
                Entity.shellEffect.Parameters["shellAnimation"].SetValue(Entity.shellAnimation);
                Entity.shellEffect.Techniques[0].Passes[0].Apply();
                spriteBatch.Draw(frame, Position, Color.White);
                Entity.shellEffect.Techniques[0].Passes["Off"].Apply();
            }
            else
            {
                spriteBatch.Draw(frame, Position, Color.White);
            }
        }
    }

    /// <summary>
    /// A wraith that always reports Alive, hides its health bar and is always drawn with the shell
    /// effect.
    /// </summary>
    public class BossWraith : Wraith
    {

        public BossWraith(Point start)
            : base(start)
        {

        }

        public override bool Alive
        {
            get
            {
                return true;
            }
        }

        public override bool ShowHealthBar
        {
            get
            {
                return false;
            }
        }

        public override bool RetaliateReturnsToStart
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Plays the boss laugh and skips Wraith.Attacked, so neither the death sound nor the base
        /// handling runs.
        /// </summary>
        public override void Attacked()
        {
            AudioManager.WraithBossLaugh();
        }
    }

    /// <summary>
    /// Manager for the wraith boss floor. It always reports Active, its Update does nothing, and
    /// bossWraiths starts empty.
    /// </summary>
    public class WraithBossManager : BossManager
    {

        public List<BossWraith> bossWraiths;

        public WraithBossManager()
        {
            bossWraiths = new List<BossWraith>();
        }

        public override void Update()
        {
        }

        public override bool Active
        {
            get
            {
                return true;
            }
        }
    }
}
