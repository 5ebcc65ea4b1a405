/*
 * Holds six trophy flags and persists them as "name value" lines in progress.txt in the user's
 * isolated storage. Each setter ORs the new value in, so through the properties a trophy can only
 * be turned on; clearing happens only inside Load by writing the fields. Save writes the flags in
 * a fixed order and Load reads them back by position, not by name.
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
    /// Methods for loading and saving game trophy data.
    /// </summary>
    public static class ProgressData
    {
        private static bool eyePoker;
        private static bool arachnicide;
        private static bool extermination;
        private static bool skullCrusher;
        private static bool exorcist;
        private static bool heartBreaker;
        
        private const string progressDirectory = "Progress";
        /// <summary>
        /// The path is "Progress\progress.txt", inside the directory Save creates.
        /// </summary>
        private const string progressFile = progressDirectory + @"\progress.txt";
        
        public static bool EyePoker
        {
            get{return eyePoker;}
            // Assigning false keeps a true flag true; the same OR rule applies to all six setters.
            set{eyePoker |= value;}
        }
        
        public static bool Arachnicide
        {
            get{return arachnicide;}
            set{arachnicide |= value;}
        }
        
        public static bool Extermination
        {
            get{return extermination;}
            set{extermination |= value;}
        }
        
        public static bool SkullCrusher
        {
            get{return skullCrusher;}
            set{skullCrusher |= value;}
        }
        
        public static bool Exorcist
        {
            get{return exorcist;}
            set{exorcist |= value;}
        }
        
        public static bool HeartBreaker
        {
            get{return heartBreaker;}
            set{heartBreaker |= value;}
        }
        
        /// <summary>
        /// Saves the game trophy data to a file known as progress.txt.
        /// </summary>
        public static void Save()
        {
            try
            {
                IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
                // The directory is created first because CreateFile opens a file inside it.
                if(!store.DirectoryExists(progressDirectory)){store.CreateDirectory(progressDirectory);}
                
                // CreateFile replaces any existing progress file.
                using(IsolatedStorageFileStream file = store.CreateFile(progressFile))
                {
                    using(StreamWriter sw = new StreamWriter(file))
                    {
                        // A bool prints as "True" or "False", which bool.Parse reads back in Load.
                        sw.WriteLine("eyePoker " + EyePoker);
                        sw.WriteLine("arachnicide " + Arachnicide);
                        sw.WriteLine("extermination " + Extermination);
                        sw.WriteLine("skullCrusher " + SkullCrusher);
                        sw.WriteLine("exorcist " + Exorcist);
                        sw.WriteLine("heartBreaker " + HeartBreaker);
                    }
                }
            }
            catch(IsolatedStorageException)
            {
            }
        }
        
        /// <summary>
        /// Loads the game trophy data from a file known as progress.txt.
        /// </summary>
        public static void Load()
        {
            try
            {
                IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
                if(store.FileExists(progressFile))
                {
                    using(IsolatedStorageFileStream file = store.OpenFile(progressFile, FileMode.Open))
                    {
                        using(StreamReader sr = new StreamReader(file))
                        {
                            // Because the setters OR, a loaded "False" does not clear a flag
                            // already true in memory; loading only adds trophies on top of the
                            // current state.
                            EyePoker = bool.Parse(sr.ReadLine().Split(' ')[1]);
                            Arachnicide = bool.Parse(sr.ReadLine().Split(' ')[1]);
                            Extermination = bool.Parse(sr.ReadLine().Split(' ')[1]);
                            SkullCrusher = bool.Parse(sr.ReadLine().Split(' ')[1]);
                            Exorcist = bool.Parse(sr.ReadLine().Split(' ')[1]);
                            HeartBreaker = bool.Parse(sr.ReadLine().Split(' ')[1]);
                        }
                    }
                }
                else
                {
                    // The fields are cleared directly, since the setters only OR.
                    eyePoker = false; arachnicide = false; extermination = false; 
                    skullCrusher = false; exorcist = false; heartBreaker = false; 
                }
            }
            catch(Exception)
            {
                // Any failure, such as a missing line or an unreadable bool, clears all six,
                // including flags set by earlier lines of this load.
                eyePoker = false; arachnicide = false; extermination = false; 
                skullCrusher = false; exorcist = false; heartBreaker = false; 
            }
        }
        
        /// <summary>
        /// Exists method for progress.txt.
        /// </summary>
        public static bool Exists()
        {
            // Unlike Save and Load, this check has no exception handling.
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            return store.FileExists(progressFile);
        }
        
        /// <summary>
        /// Deletes progress.txt from the isolated storage.
        /// </summary>
        public static void Delete()
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            // Exists opens its own store handle for the check.
            if(Exists()){store.DeleteFile(progressFile);}
        }
    }
}
