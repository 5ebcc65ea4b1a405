/*
 * Runs the gameplay screen. Initialize builds the list of floors from the loaded meta and save
 * data and restores the saved floor, LoadContent loads assets for that floor only and builds the
 * menu buttons, and Update steps the current floor and returns a SystemCommand that GameMain acts
 * on. Initialize must run before LoadContent, because LoadContent reads currentFloor and floors.
 * When a floor is completed, Update moves to the next one, saves the position and progress flags,
 * and asks for content loading if that floor has none yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace DarkHeartDungeon
{
    public class GameScreen : Screen
    {
        /// <summary>
        /// Floors in play order; currentFloor indexes this list and starts from SaveData.Floor.
        /// </summary>
        private List<Floor> floors;
        private int currentFloor;

        private SpriteFont gameFont,bigFont;
        /// <summary>
        /// Keyboard state from the previous Update, used to react to Escape only on the frame it
        /// goes down.
        /// </summary>
        private KeyboardState oks;

        /// <summary>
        /// Outer index is the menu value: list 0 holds the single Menu button and list 1 holds the
        /// options rows plus Resume and Exit; Draw sizes the shadow from the first button of the
        /// active list.
        /// </summary>
        private List<List<Button>> buttons;
        private Button restart;

        /// <summary>
        /// 0 while playing and 1 while the options menu is open; it also selects the active button
        /// list.
        /// </summary>
        private int menu;
        private bool exit;

        private Texture2D shadow;

        /// <summary>
        /// Alpha values: fadeIn goes from 0 to 255 and is passed to the floor's Draw, while
        /// gameOverFade drives the Game Over text.
        /// </summary>
        private int fadeIn;
        private int gameOverFade;

        public override void Initialize()
        {
            // Both are loaded first because the floor file paths and the starting floor depend on
            // them.
            SaveData.Load();
            MetaData.Load();

            floors = new List<Floor>();

            // Campaign mode loads floors 1 to NumberOfFloors, and a number listed in Stories gets
            // a story file instead of a base file; for example floor 7 becomes ".../story07.floor"
            // if 7 is listed and ".../base07.floor" otherwise. Credit floors are appended after
            // all of them.
            if (!MetaData.Procedural)
            {
                for (int i = 1; i <= MetaData.NumberOfFloors; i++)
                {
                    if (MetaData.Story)
                    {
                        bool found = false;
                        // The found flag stops the search at the first matching story number.
                        for (int j = 0; j < MetaData.Stories.Length && !found; j++)
                        {
                            if (MetaData.Stories[j] == i)
                            {
                                floors.Add(new StoryFloor("Dungeons/" + SaveData.AvailableCampaigns[SaveData.Campaign] + "/story" + i.ToString().PadLeft(2, '0') + ".floor"));
                                found = true;
                            }
                        }
                        if (!found)
                            floors.Add(new BasicFloor("Dungeons/" + SaveData.AvailableCampaigns[SaveData.Campaign] + "/base" + i.ToString().PadLeft(2, '0') + ".floor"));
                    }
                    else floors.Add(new BasicFloor("Dungeons/" + SaveData.AvailableCampaigns[SaveData.Campaign] + "/base" + i.ToString().PadLeft(2, '0') + ".floor"));
                }

                for (int i = 1; i <= MetaData.NumberOfCredits; i++)
                {
                    floors.Add(new CreditFloor("Dungeons/" + SaveData.AvailableCampaigns[SaveData.Campaign] + "/cred" + i.ToString().PadLeft(2, '0') + ".floor"));
                }
            }
            else for (int i = 0; i < 50; i++) floors.Add(new ProceduralFloor(i));

            // The saved floor must be a valid index into floors; ReloadLevel resets that floor
            // before its first update.
            currentFloor = SaveData.Floor;
            floors[currentFloor].ReloadLevel();
            // Seeding the previous state keeps an Escape key held at start from counting as a new
            // press.
            oks = Keyboard.GetState();

            fadeIn = 0;
        }

        public override void LoadContent(ContentManager content)
        {
            Entity.LoadSharedContent(content, graphicsDevice);

            // The range runs from currentFloor to currentFloor + 1, capped at Count, so only the
            // current floor loads here. Later floors load when Update returns LoadContent and
            // GameMain calls this method again.
            for (int i = currentFloor; i < currentFloor + 1 && i < floors.Count; i++)
                floors[i].LoadContent(content);

            gameFont = content.Load<SpriteFont>("Interface/GameFont");
            bigFont = content.Load<SpriteFont>("Interface/BigFont");
            shadow = content.Load<Texture2D>("Shadow");

            Button.LoadContent(content);
            CombinedButton.LoadContent(content);
            DirectionalPad.LoadContent(content);
            Tooltip.LoadContent(content);

            // GameMain also calls this method for SystemCommand.LoadContent, so each call closes
            // the menu, rebuilds every button and clears the exit flag.
            menu = 0;
            buttons = new List<List<Button>>();

            buttons.Add(new List<Button>());
            buttons[0].Add(new Button("Menu", new Point(20, 670), OpenMenu));

            buttons.Add(new List<Button>());
            buttons[1].Add(new CombinedButton("Music", new Point(20, 446), MenuFunctions.MusicVolumeMin, MenuFunctions.MusicVolumeDown, MenuFunctions.GetMusicVolume, MenuFunctions.MusicVolumeUp, MenuFunctions.MusicVolumeMax));
            buttons[1].Add(new CombinedButton("Sound", new Point(20, 502), MenuFunctions.SoundVolumeMin, MenuFunctions.SoundVolumeDown, MenuFunctions.GetSoundVolume, MenuFunctions.SoundVolumeUp, MenuFunctions.SoundVolumeMax));
            buttons[1].Add(new CombinedButton("Light Quality", new Point(20, 558), MenuFunctions.LightQualityMin, MenuFunctions.LightQualityDown, MenuFunctions.GetLightQuality, MenuFunctions.LightQualityUp, MenuFunctions.LightQualityMax));
            buttons[1].Add(new CombinedButton("Tile Grid", new Point(20, 614), MenuFunctions.TileGridMin, MenuFunctions.HideTileGrid, MenuFunctions.GetTileGrid, MenuFunctions.ShowTileGrid, MenuFunctions.TileGridMax));
            buttons[1].Add(new Button("Resume", new Point(20, 670), GoBack));
            buttons[1].Add(new Button("Exit", new Point(242, 670), Exit));

            // This button is only updated and drawn while the current floor reports game over.
            restart = new Button("Restart?", new Point(400, 400), Restart);

            exit = false;
        }

        /// <summary>
        /// Clears consumables and rolls the saved floor back to the start of the section holding
        /// the current floor. For example, with section starts {0, 9, 17} and a checkpoint of 12,
        /// i=0 sets 0, i=1 sets 9, and i=2 breaks since 12 &lt; 17, giving floor 9. Health becomes
        /// 4 - Difficulty, so difficulty 1 gives 3.
        /// </summary>
        private void Restart()
        {
            SaveData.HealthPotions = 0;
            SaveData.Daggers = 0;
            SaveData.InvisibilityPotions = 0;
            SaveData.Torches = 0;
            SaveData.Resurrections = 0;
            int checkpoint = SaveData.Floor;
            SaveData.Floor = 0;
            for (int i = 0; i < MetaData.NumberOfSections; i++)
            {
                if (checkpoint < MetaData.FloorSectionNumbers[i])
                        break;
                SaveData.Floor = MetaData.FloorSectionNumbers[i];
            }
            SaveData.Health = 4 - SaveData.Difficulty;
            SaveData.Save();

            // Initialize then reloads the save just written and rebuilds every floor; it does not
            // load content, so the next Update returns LoadContent if the rebuilt floor has none.
            currentFloor = SaveData.Floor;
            gameOverFade = 0;
            Initialize();
        }

        private void OpenMenu() { menu = 1; }
        private void GoBack() { menu = 0; }
        private void Exit() { exit = true; }

        public override SystemCommand Update()
        {
            // Rising 2 per update, fadeIn reaches 254 and is then clamped to 255, which takes
            // about 128 updates.
            if (fadeIn < 255) fadeIn += 2;
            else fadeIn = 255;

            KeyboardState ks = Keyboard.GetState();

            // The shared input helpers are refreshed before any button reads them this frame.
            Button.InputUpdate();
            DirectionalPad.InputUpdate();
            Tooltip.Update();

            // Section i covers floors from FloorSectionNumbers[i] up to just before the next
            // start, and the last section is open-ended. For example, with starts {0, 9} and floor
            // 12, i=0 fails because 12 >= 9, and i=1 is the last section, so it matches. This runs
            // every update.
            for (int i = 0; i < MetaData.NumberOfSections; i++)
            {
                if (currentFloor >= MetaData.FloorSectionNumbers[i])
                {
                    bool correctRange = false;
                    if (MetaData.NumberOfSections > i + 1)
                    {
                        if (currentFloor < MetaData.FloorSectionNumbers[i + 1])
                            correctRange = true;
                    }
                    else correctRange = true;
                    if (correctRange)
                    {
                        if (MetaData.FloorSections[i] == "Spiders")
                            MusicManager.PlaySpiderTheme();
                        else if (MetaData.FloorSections[i] == "Bats")
                            MusicManager.PlayBatTheme();
                        else if (MetaData.FloorSections[i] == "Wraiths")
                            MusicManager.PlayWraithTheme();
                        else if (MetaData.FloorSections[i] == "Hearts")
                            MusicManager.PlayHeartTheme();
                        else
                            MusicManager.PlayBaseTheme();
                        break;
                    }
                }
            }

            // Escape toggles the menu between 0 and 1 only on the frame the key goes down.
            if (ks.IsKeyDown(Keys.Escape) && oks.IsKeyUp(Keys.Escape))
                menu = (menu + 1) % 2;

            foreach (Button b in buttons[menu]) b.Update();

            if (floors[currentFloor].GameOver())
                restart.Update();

            if (exit)
                return SystemCommand.GoToTitleScreen;
            // While the menu is open, only lighting updates, so the floor's game state is held.
            if (menu == 0)
            {
                if (currentFloor < floors.Count)
                    floors[currentFloor].Update();
                else
                    return SystemCommand.GoToTitleScreen;
            }
            else floors[currentFloor].UpdateLight();
            // When a floor is completed, the fade restarts and the floor index moves on. Past the
            // last floor, the screen returns to the title without saving a new floor.
            if (floors[currentFloor].FloorComplete())
            {
                currentFloor++;
                fadeIn = 0;
                if (currentFloor < floors.Count)
                {
                    SaveData.Floor = currentFloor;
                    SaveData.Save();
                    floors[currentFloor].ReloadLevel();
                    // The new floor is updated once right away, in the same frame it is reloaded.
                    floors[currentFloor].Update();
                    // Progress is reloaded before a flag is set, so flags saved earlier are kept
                    // when saving.
                    ProgressData.Load();
                    // The flags key off the index of the floor just entered after a completion.
                    if (currentFloor == 9)
                        ProgressData.EyePoker = true;
                    else if (currentFloor == 17)
                        ProgressData.Arachnicide = true;
                    else if (currentFloor == 24)
                        ProgressData.Extermination = true;
                    else if (currentFloor == 32)
                        ProgressData.SkullCrusher = true;
                    else if (currentFloor == 40)
                        ProgressData.Exorcist = true;
                    else if (currentFloor == 50)
                        ProgressData.HeartBreaker = true;
                    ProgressData.Save();
                }
                else
                    return SystemCommand.GoToTitleScreen;
            }

            // The early returns above skip this line, so oks is left unchanged on those frames.
            oks = ks;

            // Floors load content lazily: GameMain handles this by calling LoadContent, which
            // loads only floors[currentFloor].
            if (!floors[currentFloor].ContentLoaded)
                return SystemCommand.LoadContent;

            return SystemCommand.DoNothing;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (currentFloor < floors.Count)
                floors[currentFloor].Draw(spriteBatch,fadeIn);

            // The shadow strip starts 20 px above the first button of the active list and is 274
            // px wide, or 634 px with the menu open, drawn in black at alpha 170.
            spriteBatch.Draw(shadow, new Rectangle(0, buttons[menu][0].Top - 20, 274 + (menu > 0 ? 360 : 0), buttons[menu][0].Top), new Color(0, 0, 0, 170));
            // Story floors hide the buttons and the pad when drawing, but Update still runs them.
            if (!(floors[currentFloor] is StoryFloor))
            {
                foreach (Button button in buttons[menu])
                    button.Draw(spriteBatch);
                DirectionalPad.Draw(spriteBatch);
            }

            if (floors[currentFloor].GameOver())
            {
                // The fade steps by 3 from 0 and stops at 252, because 249 < 251 allows one more
                // step.
                if (gameOverFade < 251) gameOverFade += 3;
                // The text is centred on x 480 and sits 10 px above centre on y 360.
                spriteBatch.DrawString(bigFont, "Game Over", new Vector2(480.0f - bigFont.MeasureString("Game Over").X / 2,
                    360.0f - bigFont.MeasureString("Game Over").Y / 2 - 10), new Color(255, 255, 230, gameOverFade));
                restart.Draw(spriteBatch);
            }

            // The tooltip is drawn last so it sits on top of everything else.
            Tooltip.Draw(spriteBatch);
        }
    }
}
