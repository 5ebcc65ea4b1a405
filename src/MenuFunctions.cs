/*
 * Provides the callbacks for settings-menu steppers, grouped per setting. Each group has a Min and
 * a Max check that report when a step in that direction is blocked, and a pair of setters that
 * change SettingsData and save it at once. A Get method formats the current value for display.
 * Their shapes fit the bool, void and string callbacks that CombinedButton takes.
 */
#region Using Statements


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

#endregion

namespace DarkHeartDungeon
{
    public static class MenuFunctions
    {
        /// <summary>
        /// Min is true while fullscreen is off and Max while it is on, so for a boolean setting
        /// only one direction is open at a time.
        /// </summary>
        public static bool FullscreenMin()
        {
            return !SettingsData.Fullscreen;
        }

        public static bool FullscreenMax()
        {
            return SettingsData.Fullscreen;
        }

        public static void FullscreenOff()
        {
            SettingsData.Fullscreen = false;
            SettingsData.Save();
        }

        public static void FullscreenOn()
        {
            SettingsData.Fullscreen = true;
            SettingsData.Save();
        }

        public static string GetFullscreen()
        {
            if (!SettingsData.Fullscreen)
                return "Off";
            return "On";
        }

        /// <summary>
        /// Volume is a step count from 0 to 10. These checks block stepping past either end, since
        /// Down and Up change the value without any bound check of their own.
        /// </summary>
        public static bool MusicVolumeMin()
        {
            return SettingsData.MusicVolume == 0;
        }

        public static bool MusicVolumeMax()
        {
            return SettingsData.MusicVolume == 10;
        }

        public static void MusicVolumeDown()
        {
            // Each step saves straight away, so every click writes the settings.
            SettingsData.MusicVolume--;
            SettingsData.Save();
        }

        public static void MusicVolumeUp()
        {
            SettingsData.MusicVolume++;
            SettingsData.Save();
        }

        /// <summary>
        /// Shows steps as a percentage: 7 becomes "70%".
        /// </summary>
        public static string GetMusicVolume()
        {
            return (10 * SettingsData.MusicVolume).ToString() + "%";
        }

        public static bool SoundVolumeMin()
        {
            return SettingsData.SoundVolume == 0;
        }

        public static bool SoundVolumeMax()
        {
            return SettingsData.SoundVolume == 10;
        }

        public static void SoundVolumeDown()
        {
            SettingsData.SoundVolume--;
            SettingsData.Save();
        }

        public static void SoundVolumeUp()
        {
            SettingsData.SoundVolume++;
            SettingsData.Save();
        }

        public static string GetSoundVolume()
        {
            return (10 * SettingsData.SoundVolume).ToString() + "%";
        }

        /// <summary>
        /// Indexed by RayCastLevel, so levels run from 0 to 2; a value outside that range would
        /// throw in GetLightQuality.
        /// </summary>
        private static string[] qualities = new string[] { "Low", "Medium", "High" };
        public static bool LightQualityMin()
        {
            return SettingsData.RayCastLevel == 0;
        }

        public static bool LightQualityMax()
        {
            return SettingsData.RayCastLevel == 2;
        }

        public static void LightQualityDown()
        {
            SettingsData.RayCastLevel--;
            SettingsData.Save();
        }

        public static void LightQualityUp()
        {
            SettingsData.RayCastLevel++;
            SettingsData.Save();
        }

        public static string GetLightQuality()
        {
            return qualities[SettingsData.RayCastLevel];
        }

        /// <summary>
        /// Min is true while the grid is hidden and Max while it is shown.
        /// </summary>
        public static bool TileGridMin()
        {
            return !SettingsData.ShowTileGrid;
        }

        public static bool TileGridMax()
        {
            return SettingsData.ShowTileGrid;
        }

        public static void ShowTileGrid()
        {
            SettingsData.ShowTileGrid = true;
            SettingsData.Save();
        }

        public static void HideTileGrid()
        {
            SettingsData.ShowTileGrid = false;
            SettingsData.Save();
        }

        public static string GetTileGrid()
        {
            if (!SettingsData.ShowTileGrid)
                return "Hidden";
            return "Shown";
        }

        /// <summary>
        /// Same pattern as fullscreen: Min is true while off and Max while on.
        /// </summary>
        public static bool RunInBackgroundMin()
        {
            return !SettingsData.RunInBackground;
        }

        public static bool RunInBackgroundMax()
        {
            return SettingsData.RunInBackground;
        }

        public static void OffRunInBackground()
        {
            SettingsData.RunInBackground = false;
            SettingsData.Save();
        }

        public static void OnRunInBackground()
        {
            SettingsData.RunInBackground = true;
            SettingsData.Save();
        }

        public static string GetRunInBackground()
        {
            if (!SettingsData.RunInBackground)
                return "Off";
            return "On";
        }
    }
}
