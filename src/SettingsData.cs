/*
 * Holds user settings (ray cast level 0..2, music and sound volume 0..10, tile grid, fullscreen,
 * run in background) and persists them as "name value" lines in settings.txt in the user's
 * isolated storage. The numeric getters clamp and write the clamped value back. The Fullscreen
 * setter raises a change flag that FullscreenChanged reports once; GameMain polls it each Update
 * and then applies the display mode. Load reads lines by position and falls back to fixed defaults
 * when the file is missing or any step throws.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DarkHeartDungeon
{
    /// <summary>
    /// Methods for loading and saving game settings.
    /// </summary>
    public static class SettingsData
    {
        private static int rayCastLevel = 0;
        /// <summary>
        /// These initial values hold only until Load runs; its fallback sets different ones (ray
        /// cast level 2, volumes 5).
        /// </summary>
        private static int musicVolume = 10;
        private static int soundVolume = 10;
        private static bool showTileGrid = false;
        private static bool fullscreen = false;
        private static bool fullscreenChanged = false;
        private static bool runInBackground = true;
        
        private const string settingsDirectory = "Settings";
        private const string settingsFile = settingsDirectory + @"\settings.txt";
        
        public static int RayCastLevel
        {
            get
            {
                // Clamps to 0..2 and stores the result: 3 becomes 2, -1 becomes 0.
                rayCastLevel = rayCastLevel < 2 ? rayCastLevel > 0 ? rayCastLevel : 0 : 2;
                return rayCastLevel;
            }
            set{rayCastLevel = value < 2 ? value > 0 ? value : 0 : 2;}
        }
        
        public static int MusicVolume
        {
            get
            {
                // Clamps to 0..10 and stores it; 12 becomes 10. Sound volume below uses the same
                // range.
                musicVolume = musicVolume < 10 ? musicVolume > 0 ? musicVolume : 0 : 10;
                return musicVolume;
            }
            set{musicVolume = value < 10 ? value > 0 ? value : 0 : 10;}
        }
        
        public static int SoundVolume
        {
            get
            {
                soundVolume = soundVolume < 10 ? soundVolume > 0 ? soundVolume : 0 : 10;
                return soundVolume;
            }
            set{soundVolume = value < 10 ? value > 0 ? value : 0 : 10;}
        }
        
        public static bool ShowTileGrid
        {
            get{return showTileGrid;}
            set{showTileGrid = value;}
        }
        
        public static bool Fullscreen
        {
            get{return fullscreen;}
            // The flag reflects only the latest assignment: setting true, then true again before
            // it is read, leaves it false.
            set{fullscreenChanged = !(value == fullscreen); fullscreen = value;}
        }
        
        public static bool FullscreenChanged
        {
            get
            {
                // Reading clears the flag, so one change is reported once to the single caller
                // that polls it each frame.
                bool changed = fullscreenChanged; fullscreenChanged = false;
                return changed;
            }
        }
        
        public static bool RunInBackground
        {
            get{return runInBackground;}
            set{runInBackground = value;}
        }
        
        /// <summary>
        /// Saves the game settings to a file known as settings.txt.
        /// </summary>
        public static void Save()
        {
            try
            {
                IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
                if(!store.DirectoryExists(settingsDirectory)){store.CreateDirectory(settingsDirectory);}
                
                using(IsolatedStorageFileStream file = store.CreateFile(settingsFile))
                {
                    using(StreamWriter sw = new StreamWriter(file))
                    {
                        // Numbers and bools are written as text; the order here is the order Load
                        // expects.
                        sw.WriteLine("raycastLevel " + RayCastLevel);
                        sw.WriteLine("music " + MusicVolume);
                        sw.WriteLine("sound " + SoundVolume);
                        sw.WriteLine("grid " + ShowTileGrid);
                        sw.WriteLine("fullscreen " + Fullscreen);
                        sw.WriteLine("runInBackground " + RunInBackground);
                    }
                }
            }
            catch(IsolatedStorageException)
            {
            }
        }
        
        /// <summary>
        /// Loads the game settings from a file known as settings.txt.
        /// </summary>
        public static void Load()
        {
            try
            {
                IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
                if(store.FileExists(settingsFile))
                {
                    using(IsolatedStorageFileStream file = store.OpenFile(settingsFile, FileMode.Open))
                    {
                        using(StreamReader sr = new StreamReader(file))
                        {
                            RayCastLevel = int.Parse(sr.ReadLine().Split(' ')[1]);
                            MusicVolume = int.Parse(sr.ReadLine().Split(' ')[1]);
                            SoundVolume = int.Parse(sr.ReadLine().Split(' ')[1]);
                            ShowTileGrid = bool.Parse(sr.ReadLine().Split(' ')[1]);
                            // Going through the setter means a loaded value that differs from the
                            // current mode raises the change flag, so GameMain switches modes on
                            // its next Update.
                            Fullscreen = bool.Parse(sr.ReadLine().Split(' ')[1]);
                            RunInBackground = bool.Parse(sr.ReadLine().Split(' ')[1]);
                        }
                    }
                }
                else
                {
                    // Defaults when no settings file exists.
                    RayCastLevel = 2; 
                    MusicVolume = 5; 
                    SoundVolume = 5; 
                    ShowTileGrid = false; 
                    Fullscreen = false; 
                    RunInBackground = true; 
                }
            }
            catch(Exception)
            {
                // Any exception, including one partway through the file, resets every setting to
                // the defaults; if fullscreen was on, this raises the change flag.
                RayCastLevel = 2; MusicVolume = 5; SoundVolume = 5; ShowTileGrid = false; Fullscreen = false; RunInBackground = true;
            }
        }
        
        /// <summary>
        /// Exists method for settings.txt.
        /// </summary>
        public static bool Exists()
        {
            // Unlike Save and Load, this check has no exception handling.
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            return store.FileExists(settingsFile);
        }
        
        /// <summary>
        /// Deletes settings.txt from the isolated storage.
        /// </summary>
        public static void Delete()
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            // Exists opens its own store handle for the check.
            if(Exists()){store.DeleteFile(settingsFile);}
        }
    }
}
