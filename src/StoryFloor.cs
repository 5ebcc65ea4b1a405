/*
 * Plays a story screen that reveals text letter by letter. LoadData reads the timing, the offset
 * and the text lines, then sizes one progress value per letter. Update raises those values in a
 * cascade and holds once the last letter is full. It then lowers them in the same cascade.
 * FloorComplete reports the end once the last letter has faded. Draw turns each letter's progress
 * into its slide offset and alpha.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DarkHeartDungeon
{
    public class StoryFloor : Floor
    {
        /// <summary>
        /// Holds the story text, one entry per text line after the four header values.
        /// </summary>
        List<string> story;

        /// <summary>
        /// Holds one value from 0 to 1 per letter, across all lines in reading order, and drives
        /// both the position and the alpha.
        /// </summary>
        float[] animationProgress;
        float animationSpeed = 0.01f;

        int hold = 0;
        int holdDuration = 90;

        /// <summary>
        /// A value of -1 means the letters are not yet counted. The NumberOfLetters getter fills
        /// and caches this field.
        /// </summary>
        int numberOfLetters = -1;
        
        Vector2 offset;

        bool fadingOut = false;

        bool contentLoaded;

        SpriteFont storyFont;
        Effect textBloomEffect;

        public StoryFloor(string name) : base(name)
        {
            
        }
        

        protected override void LoadHeader(StreamReader stream)
        {

        }

        protected override void LoadData()
        {
            story = new List<string>();
            using (StreamReader stream = new StreamReader(TitleContainer.OpenStream(fileName)))
            {
                // The file holds the speed per frame, the hold length in frames, the x offset and
                // the y offset, then story lines until the end.
                animationSpeed = float.Parse(stream.ReadLine());
                holdDuration = int.Parse(stream.ReadLine());
                offset = new Vector2(float.Parse(stream.ReadLine()), float.Parse(stream.ReadLine()));
                while (!stream.EndOfStream)
                {
                    story.Add(stream.ReadLine());
                }
            }

            // Every letter restarts at 0 on each load, including ReloadLevel.
            animationProgress = new float[NumberOfLetters];
            for (int c = 0; c < NumberOfLetters; c++)
            {
                animationProgress[c] = 0;
            }
        }

        int NumberOfLetters
        {
            get 
            {
                if (numberOfLetters != -1)
                {
                    return numberOfLetters;
                }
                else
                {
                    numberOfLetters = 0;
                    for (int c = 0; c < story.Count; c++)
                    {
                        numberOfLetters += story[c].Length;
                    }
                    return numberOfLetters;
                }
            }
        }

        public override void ReloadLevel()
        {
            fadingOut = false;
            hold = 0;
            LoadData();
        }

        public override void LoadContent(ContentManager content)
        {
            storyFont = content.Load<SpriteFont>("Interface/StoryFont");
            textBloomEffect = content.Load<Effect>("textbloom");
            contentLoaded = true;
        }

        public override bool ContentLoaded { get { return contentLoaded; } }

        public override void Update()
        {
            if (!fadingOut)
            {
                if (animationProgress[0] < 1)
                {
                    animationProgress[0] = animationProgress[0] + animationSpeed;
                }
                else
                {
                    animationProgress[0] = 1;
                }
                // A letter starts only once the one before it passes 0.06. At speed 0.01 that
                // takes about seven frames, so the letters appear in a wave.
                for (int c = 1; c < NumberOfLetters; c++)
                {
                    if (animationProgress[c - 1] > 0.06f)
                    {
                        if (animationProgress[c] < 1)
                        {
                            animationProgress[c] = animationProgress[c] + animationSpeed;
                        }
                        else
                        {
                            animationProgress[c] = 1;
                        }
                    }
                }
                // This reads the field directly, which works because the NumberOfLetters getter
                // has already filled it by now.
                if (animationProgress[numberOfLetters-1] >= 1)
                {
                    fadingOut = true;
                }
            }
            else
            {
                // Once every letter is full, the text stays still for holdDuration frames before
                // the fade-out begins.
                if (hold < holdDuration)
                {
                    hold++;
                }
                else
                {
                    if (animationProgress[0] > 0)
                    {
                        animationProgress[0] = animationProgress[0] - animationSpeed;
                    }
                    else
                    {
                        animationProgress[0] = 0;
                    }
                    for (int c = 1; c < NumberOfLetters; c++)
                    {
                        // The fade-out cascades the same way: a letter shrinks only once the one
                        // before it drops below 0.94.
                        if (animationProgress[c - 1] < 0.94f)
                        {
                            if (animationProgress[c] > 0)
                            {
                                animationProgress[c] = animationProgress[c] - animationSpeed;
                            }
                            else
                            {
                                animationProgress[c] = 0;
                            }
                        }
                    }
                }
            }
        }

        public override bool FloorComplete()
        {
            // The floor ends once the last letter has nearly vanished, and never during the
            // fade-in.
            return (fadingOut && (animationProgress[NumberOfLetters-1] <= 0.01f));
        }

        Vector2 GetLineLength(int line, int letters)
        {
            // The width of the first `letters` characters gives the x position where letter
            // `letters` is drawn.
            return storyFont.MeasureString(story[line].Substring(0, letters));
        }

        public override void Draw(SpriteBatch spriteBatch, int fadeIn)
        {
            // The batch restarts in Immediate mode so each effect pass applied in the loop affects
            // the next DrawString.
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, SamplerState.PointClamp, null, null);
            int overallLetter = 0;
            for (int y = 0; y < story.Count; y++)
            {
                for (int x = 0; x < story[y].Length; x++)
                {
                    textBloomEffect.Techniques[0].Passes[0].Apply();
                    // The x position is 40 + (1 - sin(p·π/2))·40 plus the width of the preceding
                    // letters. The 40-pixel term is subtracted during the fade-in and added during
                    // the fade-out, so at p = 0 the letter sits 40 pixels aside and at p = 1 it
                    // rests. Lines stack upward so the last line's centre falls near y = 348.
                    // Alpha is 255·p⁴, so p = 0.5 gives about 15.
                    spriteBatch.DrawString(storyFont, story[y][x].ToString(), new Vector2(40 + (float)(1 - Math.Sin(animationProgress[overallLetter] * Math.PI / 2)) * 40f * (fadingOut ? 1 : -1) + GetLineLength(y, x).X, (storyFont.MeasureString(story[y]).Y * (0.5f + y - story.Count)) + 348) + offset, new Color(255, 255, 255, (int)(255 * Math.Pow(animationProgress[overallLetter],4))));
                    overallLetter++;
                    textBloomEffect.Techniques[0].Passes[1].Apply(); 
                }
            }
        }
    }
}
