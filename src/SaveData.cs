/*
 * Holds the current run's state (floor, health, item counts), difficulty, sprite choice and
 * selected campaign as static properties, persisted as "name value" lines in save.txt in the
 * user's isolated storage. Setters clamp: counts never go below 0, difficulty stays in 0..3,
 * sprite version accepts only 0 or 1. The campaign is an index into AvailableCampaigns, read from
 * Dungeons/DungeonList.txt in title storage and re-read periodically; the save stores the
 * campaign's name and Load maps it back to an index. MetaData uses the selected campaign to locate
 * its meta.data file.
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
    /// Methods for loading and saving game data.
    /// </summary>
    public static class SaveData
    {
        private static int floor = 0;
        private static int health = 0;
        private static int healthPotions = 0;
        private static int daggers = 0;
        private static int invisibilityPotions = 0;
        private static int torches = 0;
        private static int traps = 0;
        private static int resurrections = 0;
        
        private static int difficulty = 1; //0 = easy, 1 = medium, 2 = hard, 3 = hardcore
        private static int spriteVersion = 0; //0 = bright, 1 = dark
        private static int campaign = 0; //index of the current campaign
        
        
        private const string saveDirectory = "Save";
        /// <summary>
        /// The path is "Save\save.txt" inside the directory Save creates.
        /// </summary>
        private const string saveFile = saveDirectory + @"\save.txt";
        
        private const string campaignDirectory = @"Dungeons\";
        
        public static int Floor
        {
            // The getter also clamps the raw field; Floor = -3 stores and reads back 0. The item
            // counts below follow the same rule.
            get{return floor <= 0 ? 0 : floor;}
            set{floor = value > 0 ? value : 0;}
        }
        
        public static int Health
        {
            get{return health <= 0 ? 0 : health;}
            set{health = value > 0 ? value : 0;}
        }
        
        public static int HealthPotions
        {
            get{return healthPotions <= 0 ? 0 : healthPotions;}
            set{healthPotions = value > 0 ? value : 0;}
        }
        
        public static int Daggers
        {
            get{return daggers <= 0 ? 0 : daggers;}
            set{daggers = value > 0 ? value : 0;}
        }
        
        public static int InvisibilityPotions
        {
            get{return invisibilityPotions <= 0 ? 0 : invisibilityPotions;}
            set{invisibilityPotions = value > 0 ? value : 0;}
        }
        
        public static int Torches
        {
            get{return torches <= 0 ? 0 : torches;}
            set{torches = value > 0 ? value : 0;}
        }
        
        public static int Traps
        {
            get{return traps <= 0 ? 0 : traps;}
            set{traps = value > 0 ? value : 0;}
        }
        
        public static int Resurrections
        {
            get{return resurrections <= 0 ? 0 : resurrections;}
            set{resurrections = value > 0 ? value : 0;}
        }
        
        public static int Difficulty
        {
            get
            {
                // Nested ternary clamps to 0..3 and writes the result back: 5 becomes 3, -1
                // becomes 0, 2 stays 2.
                difficulty = difficulty < 3 ? difficulty > 0 ? difficulty : 0 : 3;
                return difficulty;
            }
            set{difficulty = value < 3 ? value > 0 ? value : 0 : 3;}
        }
        
        public static int SpriteVersion
        {
            get{return spriteVersion;}
            // Any other value is ignored and the previous choice kept; assigning 2 changes
            // nothing.
            set{if(value == 0 || value == 1){spriteVersion = value;}}
        }
        
        public static int Campaign
        {
            get{return campaign;}
            // Clamps to 0..Length-1; with three campaigns, 7 becomes 2 and -1 becomes 0. With an
            // empty list the result is -1. Each use of Length here counts as a read of
            // AvailableCampaigns.
            set{campaign = value < AvailableCampaigns.Length - 1 ? value > 0 ? value : 0 : AvailableCampaigns.Length - 1;}
        }
        
        /// <summary>
        /// Counts reads of AvailableCampaigns; the list is reloaded on the first read and then
        /// whenever the count reaches 60, after which it restarts at 0.
        /// </summary>
        private static int readNumber = 0;
        private static string[] campaigns = null;
        public static string[] AvailableCampaigns
        {
            get
            {
                readNumber++;
                if(campaigns == null || readNumber % 60 == 0)
                {
                    using(StreamReader sr = new StreamReader(TitleContainer.OpenStream("Dungeons/DungeonList.txt")))
                    {
                        // Splits only on "\r\n" and drops empty entries, so blank lines vanish; a
                        // file using bare "\n" line endings comes back as a single entry.
                        campaigns = sr.ReadToEnd().Split(new string[]{"\r\n"}, StringSplitOptions.RemoveEmptyEntries);
                    }
                    readNumber = 0;
                }

                return campaigns;
            }
        }
        
        private static void SetCampaign(string c)
        {
            // Falls back to the first campaign when no name matches; with duplicate names the last
            // match wins. CompareTo here is the culture-sensitive string comparison.
            campaign = 0;
            
            for(int i = 0; i < AvailableCampaigns.Length; i++)
            {
                if(AvailableCampaigns[i].CompareTo(c) == 0){campaign = i;}
            }
        }
        
        /// <summary>
        /// Saves the game data to a file known as save.txt.
        /// </summary>
        public static void Save()
        {
            try
            {
                IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
                if(!store.DirectoryExists(saveDirectory)){store.CreateDirectory(saveDirectory);}
                
                using(IsolatedStorageFileStream file = store.CreateFile(saveFile))
                {
                    using(StreamWriter sw = new StreamWriter(file))
                    {
                        // Values are written through the clamping getters.
                        sw.WriteLine("floor " + Floor);
                        sw.WriteLine("health " + Health);
                        sw.WriteLine("healthPotions " + HealthPotions);
                        sw.WriteLine("daggers " + Daggers);
                        sw.WriteLine("invisibilityPotions " + InvisibilityPotions);
                        sw.WriteLine("torches " + Torches);
                        sw.WriteLine("traps " + Traps); 
                        sw.WriteLine("resurrections " + Resurrections);
                        sw.WriteLine("difficulty " + Difficulty);
                        sw.WriteLine("sprite " + SpriteVersion);
                        // Saved by name, so Load finds the campaign even if the list order
                        // changes; a name containing a space would be cut at the space when read
                        // back, since Load keeps only the second token.
                        sw.WriteLine("campaign " + AvailableCampaigns[Campaign]);
                    }
                }
            }
            catch(IsolatedStorageException)
            {
            }
        }
        
        /// <summary>
        /// Loads the game data from a file known as save.txt.
        /// </summary>
        public static void Load()
        {
            // No exception handling here, so an isolated-storage failure reaches the caller.
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            if(store.FileExists(saveFile))
            {
                using(IsolatedStorageFileStream file = store.OpenFile(saveFile, FileMode.Open))
                {
                    using(StreamReader sr = new StreamReader(file))
                    {
                        try
                        {
                            // Lines are read by position in the same order Save writes them.
                            Floor = int.Parse(sr.ReadLine().Split(' ')[1]);
                            Health = int.Parse(sr.ReadLine().Split(' ')[1]);
                            HealthPotions = int.Parse(sr.ReadLine().Split(' ')[1]);
                            Daggers = int.Parse(sr.ReadLine().Split(' ')[1]);
                            InvisibilityPotions = int.Parse(sr.ReadLine().Split(' ')[1]);
                            Torches = int.Parse(sr.ReadLine().Split(' ')[1]);
                            Traps = int.Parse(sr.ReadLine().Split(' ')[1]);
                            Resurrections = int.Parse(sr.ReadLine().Split(' ')[1]);
                            Difficulty = int.Parse(sr.ReadLine().Split(' ')[1]);
                            SpriteVersion = int.Parse(sr.ReadLine().Split(' ')[1]);
                            SetCampaign(sr.ReadLine().Split(' ')[1]);
                        }
                        catch (NullReferenceException)
                        {
                            // Only NullReferenceException, raised when ReadLine returns null past
                            // the last line, lands here; every field is then reset, including
                            // those already read, with health 4 and difficulty 1. A number that
                            // fails to parse is not caught here.
                            floor = 0; 
                            health = 4; 
                            healthPotions = 0;
                            daggers = 0; 
                            invisibilityPotions = 0;
                            torches = 0;
                            traps = 0;
                            resurrections = 0;
                            
                            difficulty = 1; 
                            spriteVersion = 0;
                            campaign = 0;
                        }
                    }
                }
            }
            else
            {
                // A missing file gives the same defaults as a short one.
                floor = 0; 
                health = 4; 
                healthPotions = 0;
                daggers = 0; 
                invisibilityPotions = 0;
                torches = 0;
                traps = 0;
                resurrections = 0;
                
                difficulty = 1;  
                spriteVersion = 0;
                campaign = 0;
            }
        }
        
        /// <summary>
        /// Exists method for save.txt.
        /// </summary>
        public static bool Exists()
        {
            try
            {
                // A storage failure reports the save as absent.
                IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
                return store.FileExists(saveFile);
            }
            catch(IsolatedStorageException)
            {
                return false;
            }
        }
        
        /// <summary>
        /// Deletes save.txt from the isolated storage.
        /// </summary>
        public static void Delete()
        {
            try
            {
                IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
                // Exists opens its own store handle for the check.
                if(Exists()){store.DeleteFile(saveFile);}
            }
            catch(IsolatedStorageException)
            {
            }
        }
    }
}
