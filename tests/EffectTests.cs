/*
 * Loads every listed texture, font and sound, then checks the game's shader effects by drawing
 * with them. Each effect is loaded, its parameters are set, and every pass of its first technique
 * draws a sprite into a small render target whose pixel is read back. DrawEveryPass checks how
 * many passes an effect has and hands each one to DrawPixel. DrawPixel makes a fresh target and
 * batch on every call and returns the target to the back buffer before reading. The second test
 * draws a 30x30 texture with an opaque blue square in the middle and samples single pixels, so a
 * parameter that never reaches its shader changes the result.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace DarkHeartDungeon.Tests
{
    /// <summary>
    /// The built content loads, and the effects (built by stubs/EffectCompiler) compile, link
    /// with SpriteBatch and get their parameters.
    /// </summary>
    public class EffectTests
    {
        /// <summary>
        /// Content paths relative to the content root. ContentManager.Load throws on a missing or
        /// unreadable asset, so any bad entry fails the test.
        /// </summary>
        private static readonly string[] Textures =
        {
            "Entities/Player", "Entities/PlayerInvisible", "Entities/Eye", "Entities/Spider",
            "Entities/SpiderEgg", "Entities/Z", "Entities/Bat", "Entities/Skeleton",
            "Entities/SkeletonBow", "Entities/SkeletonTotem", "Entities/WraithEyes",
            "Entities/DarkHeart", "Entities/RedHeart", "Entities/Torch", "Entities/Shell", "tileset",
            "floortileset", "Shadow", "Interface/Bar", "Interface/Heart", "Interface/HeartCross",
            "Interface/SideBarBackground", "Interface/Items", "Interface/ActiveEffectSquare",
            "Interface/MiniItems", "Interface/Button", "Interface/CombinedButton",
            "Interface/DirectionalPad", "Interface/TooltipComponents", "Interface/TitleImage",
            "Interface/TitleText", "Interface/light"
        };

        private static readonly string[] Fonts = { "Interface/GameFont", "Interface/BigFont", "Interface/StoryFont" };

        private static readonly string[] Sounds =
        {
            "Sounds/Click", "Sounds/MouseOver", "Sounds/Footsteps", "Sounds/WallCollide",
            "Sounds/DoorOpen", "Sounds/Unlock", "Sounds/KeyDrop", "Sounds/EyeHit", "Sounds/SpiderHit",
            "Sounds/BatHit", "Sounds/SkeletonDeath", "Sounds/WraithDeath", "Sounds/Laugh",
            "Sounds/HeartDeath", "Music/TitleTheme", "Music/BaseTheme", "Music/SpiderTheme",
            "Music/BatTheme", "Music/WraithTheme", "Music/SlowTheme"
        };

        /// <summary>
        /// Loads every asset the code names, sets each effect's parameters as the code does and
        /// draws with every pass (a GLSL error only shows at the first draw).
        /// </summary>
        [Fact]
        public void EveryAssetLoadsAndEveryEffectPassDraws()
        {
            ContentManager content = TestGame.ContentManager;
            foreach (string name in Textures)
            {
                content.Load<Texture2D>(name);
            }
            foreach (string name in Fonts)
            {
                content.Load<SpriteFont>(name);
            }
            foreach (string name in Sounds)
            {
                content.Load<SoundEffect>(name);
            }

            // The same player sprite is drawn with every effect, and its pixel size feeds the
            // outline parameters.
            Texture2D sprite = content.Load<Texture2D>("Entities/Player");
            Effect outline = content.Load<Effect>("characteroutline");
            // These are the same outline and shell parameters the second test checks by pixel
            // value.
            outline.Parameters["outlineAmount"].SetValue(1f);
            outline.Parameters["width"].SetValue(sprite.Width);
            outline.Parameters["height"].SetValue(sprite.Height);
            Effect shell = content.Load<Effect>("shelleffect");
            shell.Parameters["shellTexture"].SetValue(content.Load<Texture2D>("Entities/Shell"));
            shell.Parameters["shellAnimation"].SetValue(0.5f);
            // The first technique of each effect must have a pass named Off.
            Assert.NotNull(outline.Techniques[0].Passes["Off"]);
            Assert.NotNull(shell.Techniques[0].Passes["Off"]);

            // The pass counts are pinned for each effect, so adding or removing a pass in a shader
            // means updating its number here.
            DrawEveryPass(outline, 3, sprite);
            DrawEveryPass(shell, 2, sprite);
            DrawEveryPass(content.Load<Effect>("lightblur"), 4, sprite);
            DrawEveryPass(content.Load<Effect>("shadowblur"), 6, sprite);
            DrawEveryPass(content.Load<Effect>("textbloom"), 2, sprite);
        }

        /// <summary>
        /// outlineAmount reaches the outline shader (the pixel beside an opaque square glows only
        /// when it is set) and shellTexture reaches the shell shader's second sampler.
        /// </summary>
        [Fact]
        public void EffectParametersReachTheirShaders()
        {
            GraphicsDevice device = TestGame.Instance.GraphicsDevice;
            // The 30x30 size matches the target DrawPixel draws into, so the whole texture lands
            // on it one pixel to one pixel.
            Texture2D square = new Texture2D(device, 30, 30);
            Color[] pixels = new Color[30 * 30];
            for (int i = 0; i < pixels.Length; i++)
            {
                // i % 30 is the column and i / 30 the row, so the blue square covers x and y from
                // 10 to 19. For example, i = 315 gives x = 15 and y = 10, which is blue.
                pixels[i] = i % 30 >= 10 && i % 30 < 20 && i / 30 >= 10 && i / 30 < 20 ? Color.Blue : Color.Transparent;
            }
            square.SetData(pixels);

            Effect outline = TestGame.ContentManager.Load<Effect>("characteroutline");
            outline.Parameters["width"].SetValue(30);
            outline.Parameters["height"].SetValue(30);
            outline.Parameters["outlineAmount"].SetValue(0f);
            // Pixel (9, 15) lies just left of the square. With outlineAmount at 0 its alpha stays
            // 0, and at 1 it becomes fully opaque.
            Assert.Equal(0, DrawPixel(outline.Techniques[0].Passes[0], square, 9, 15).A);
            outline.Parameters["outlineAmount"].SetValue(1f);
            Assert.Equal(255, DrawPixel(outline.Techniques[0].Passes[0], square, 9, 15).A);

            // Every sample of a 1x1 red texture is red, whatever coordinate the shell shader uses.
            Texture2D red = new Texture2D(device, 1, 1);
            red.SetData(new[] { Color.Red });
            Effect shell = TestGame.ContentManager.Load<Effect>("shelleffect");
            shell.Parameters["shellTexture"].SetValue(red);
            shell.Parameters["shellAnimation"].SetValue(0f);
            Color shielded = DrawPixel(shell.Techniques[0].Passes[0], square, 15, 15);
            // Pixel (15, 15) is inside the blue square, where plain blue would be R 0 and B 255. A
            // red above 100 and a blue below 200 show that the shell texture was blended in.
            Assert.True(shielded.R > 100 && shielded.B < 200, "shell colour missing: " + shielded);
            // Pixel (5, 5) lies outside the square and must stay transparent under the shell pass.
            Assert.Equal(0, DrawPixel(shell.Techniques[0].Passes[0], square, 5, 5).A);
        }

        /// <summary>
        /// Draws the sprite into a render target once with each pass, as the game does: an
        /// Immediate batch, then the pass applied.
        /// </summary>
        private static void DrawEveryPass(Effect effect, int passCount, Texture2D sprite)
        {
            // The count is checked before any drawing, so a wrong count fails here and not partway
            // through the passes.
            Assert.Equal(passCount, effect.Techniques[0].Passes.Count);
            foreach (EffectPass pass in effect.Techniques[0].Passes)
            {
                // The returned pixel is thrown away. The draw itself is the check, because a
                // shader error only shows when it is used.
                DrawPixel(pass, sprite, 0, 0);
            }
        }

        /// <summary>
        /// Draws the texture at the origin of a cleared 30x30 target with the pass and reads back
        /// one pixel.
        /// </summary>
        private static Color DrawPixel(EffectPass pass, Texture2D texture, int x, int y)
        {
            GraphicsDevice device = TestGame.Instance.GraphicsDevice;
            // Both objects are disposed on return, so repeated calls create no leftover GPU
            // resources.
            using (RenderTarget2D target = new RenderTarget2D(device, 30, 30))
            using (SpriteBatch spriteBatch = new SpriteBatch(device))
            {
                device.SetRenderTarget(target);
                device.Clear(Color.Transparent);
                // In Immediate mode SpriteBatch applies its own state at Begin, so the pass
                // applied afterwards stays in force for the draw. PointClamp keeps texels from
                // blending, so single-pixel checks see exact colours.
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, SamplerState.PointClamp, null, null);
                pass.Apply();
                spriteBatch.Draw(texture, Vector2.Zero, new Rectangle(0, 0, 30, 30), Color.White);
                spriteBatch.End();
                // Unbinding the target returns drawing to the back buffer before the target's data
                // is read.
                device.SetRenderTarget(null);
                Color[] pixel = new Color[1];
                // Reads only the 1x1 rectangle at (x, y) into the one-element array.
                target.GetData(0, new Rectangle(x, y, 1, 1), pixel, 0, 1);
                return pixel[0];
            }
        }
    }
}
