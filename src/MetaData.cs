/*
 * Reads the meta.data file of the selected campaign from title storage into static fields exposed
 * read-only. The path comes from SaveData.AvailableCampaigns[SaveData.Campaign], so the campaign
 * choice must be set before Load or Exists. Load parses the section list, floor count and credit
 * count, then either a procedural marker or a list of story entries, resetting the optional fields
 * to defaults first. Delete does nothing.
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
    /// Methods for loading dungeon meta data.
    /// </summary>
    public static class MetaData
    {
        private static string metaDirectory{get{return "Dungeons";}}
        
        private static string metaFile
        {
            // For a campaign named "Crypt" this gives "Dungeons/Crypt/meta.data".
            get{return metaDirectory + @"/" + SaveData.AvailableCampaigns[SaveData.Campaign] + @"/meta.data";}
        }
        
        private static int numberOfSections = 0;
        private static int[] floorSectionNumbers = new int[0];
        private static string[] floorSections = new string[0]; 
        
        private static bool procedural = false;
        private static bool story = false;
        private static int[] stories;
        
        private static int numberOfFloors = 0;
        private static int numberOfCredits = 0;
        
        public static bool Loaded{get; set;}
        
        public static int NumberOfSections
        {
            get{return numberOfSections;}
            // Negative counts are stored as 0.
            set{numberOfSections = value > 0 ? value : 0;}
        }
        
        public static int[] FloorSectionNumbers{get{return floorSectionNumbers;}}
        
        public static string[] FloorSections{get{return floorSections;}} 
        
        public static bool Procedural{get{return procedural;}}
        
        public static bool Story{get{return story;}}
        
        public static int[] Stories{get{return stories;}}
        
        public static int NumberOfFloors{get{return numberOfFloors;}}
        
        public static int NumberOfCredits{get{return numberOfCredits;}}
        
        /// <summary>
        /// Loads the game meta data from the disk.
        /// </summary>
        public static void Load()
        {
            // Set before the file is opened, so it stays true even when opening or parsing throws.
            Loaded = true;
            using(Stream stream = TitleContainer.OpenStream(metaFile))
            {
                using(StreamReader sr = new StreamReader(stream))
                {
                    try
                    {
                        //These are the defaults. If specified otherwise, they are changed
                        procedural = false;
                        story = false;
                        stories = new int[0];
                        
                        // File layout: a section count, then one "name number" line per section,
                        // then a floors line and a credits line whose second space-separated token
                        // is the value.
                        NumberOfSections = int.Parse(sr.ReadLine());
                        floorSectionNumbers = new int[NumberOfSections];
                        floorSections = new string[NumberOfSections];
                        for(int i = 0; i < NumberOfSections; i++)
                        {
                            string[] fields = sr.ReadLine().Split(' ');
                            floorSections[i] = fields[0];
                            floorSectionNumbers[i] = int.Parse(fields[1]);
                        }
                        
                        // Only the second token is used; "floors 12" gives 12.
                        numberOfFloors = int.Parse(sr.ReadLine().Split(' ')[1]);
                        numberOfCredits = int.Parse(sr.ReadLine().Split(' ')[1]);
                        
                        // Zero sections marks a procedural campaign; if the next line is
                        // "anything", one section named "Beginning" is made, with section number 0
                        // from the new array's default.
                        if(NumberOfSections == 0) //procedural loader
                        {
                            procedural = true;
                            if(sr.ReadLine().CompareTo("anything") == 0)
                            {
                                NumberOfSections = 1;
                                floorSectionNumbers = new int[1];
                                floorSections = new string[]{"Beginning"};
                            }
                        }
                        else if (!sr.EndOfStream)
                        {
                            // With sections and more data left, the next line's second token is
                            // the story count, followed by one integer per line; "stories 2", "3",
                            // "7" gives {3, 7}.
                            story = true;
                            stories = new int[int.Parse(sr.ReadLine().Split(' ')[1])];
                            for(int i = 0; i < stories.Length; i++)
                            {
                                stories[i] = int.Parse(sr.ReadLine());
                            }
                        }
                    }
                    catch (Exception e) when (e is NullReferenceException || e is ArgumentNullException)
                    {
                        // ReadLine returns null past the end, so a short file ends here; sections
                        // and the procedural flag are reset, while story, stories and the floor
                        // and credit counts keep what was read before the stop.
                        procedural = false;
                        NumberOfSections = 0;
                        floorSectionNumbers = new int[0];
                        floorSections = new string[0]; 
                    }
                }
            }
        }
        
        /// <summary>
        /// Exists method for the dungeon data.
        /// </summary>
        public static bool Exists()
        {
            try
            {
                // Opening and disposing the stream is the existence check; only
                // FileNotFoundException turns into false.
                using(TitleContainer.OpenStream(metaFile)) return true;
            }
            catch(FileNotFoundException)
            {
                return false;
            }
        }
        
        /// <summary>
        /// This will do nothing, but is here for the sake of compatibility.
        /// </summary>
        public static void Delete()
        {
        }
    }
}
