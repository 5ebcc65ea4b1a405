/*
 * Drives the options menu callbacks against SettingsData and checks the shown strings and the
 * limits where the arrows stop. The first test changes each setting, zeroes the values in memory
 * and reloads them, which proves the changes were written to the saved settings. Both tests delete
 * the settings and reload at the start and the end, so each begins from the defaults.
 */
using Xunit;

namespace DarkHeartDungeon.Tests
{
    /// <summary>
    /// The options menu's callbacks, as the title and pause menus wire them to their arrows.
    /// </summary>
    public class OptionsTests
    {
        [Fact]
        public void EachChangeIsSavedAndReadBackAtTheNextStart()
        {
            SettingsData.Delete();
            SettingsData.Load();
            // The defaults after deleting the settings: music at 50% and light quality at High.
            Assert.Equal("50%", MenuFunctions.GetMusicVolume());
            Assert.Equal("High", MenuFunctions.GetLightQuality());

            // One step each: music goes from 50% to 60%, and sound ends at 40%.
            MenuFunctions.MusicVolumeUp();
            MenuFunctions.SoundVolumeDown();
            MenuFunctions.LightQualityDown();
            MenuFunctions.ShowTileGrid();
            Assert.True(SettingsData.Exists());

            // Zeroing memory means only a reload from the saved settings can bring the values
            // back.
            SettingsData.MusicVolume = 0;
            SettingsData.SoundVolume = 0;
            SettingsData.RayCastLevel = 0;
            SettingsData.ShowTileGrid = false;
            SettingsData.Load();
            Assert.Equal("60%", MenuFunctions.GetMusicVolume());
            Assert.Equal("40%", MenuFunctions.GetSoundVolume());
            Assert.Equal("Medium", MenuFunctions.GetLightQuality());
            Assert.Equal("Shown", MenuFunctions.GetTileGrid());

            SettingsData.Delete();
            SettingsData.Load();
        }

        [Fact]
        public void ArrowsStopAtTheEnds()
        {
            SettingsData.Delete();
            SettingsData.Load();
            int steps = 0;
            while (!MenuFunctions.MusicVolumeMin())
            {
                MenuFunctions.MusicVolumeDown();
                steps++;
            }
            // Five steps from 50% down to 0% means each step is 10%.
            Assert.Equal(5, steps);
            Assert.Equal("0%", MenuFunctions.GetMusicVolume());
            while (!MenuFunctions.SoundVolumeMax())
                MenuFunctions.SoundVolumeUp();
            Assert.Equal("100%", MenuFunctions.GetSoundVolume());
            Assert.False(MenuFunctions.SoundVolumeMin());

            // The default light quality, High, is already the maximum, and two steps down reach
            // Low.
            Assert.True(MenuFunctions.LightQualityMax());
            MenuFunctions.LightQualityDown();
            MenuFunctions.LightQualityDown();
            Assert.True(MenuFunctions.LightQualityMin());
            Assert.Equal("Low", MenuFunctions.GetLightQuality());

            Assert.True(MenuFunctions.TileGridMin());
            MenuFunctions.ShowTileGrid();
            Assert.True(MenuFunctions.TileGridMax());
            MenuFunctions.HideTileGrid();
            Assert.Equal("Hidden", MenuFunctions.GetTileGrid());

            SettingsData.Delete();
            SettingsData.Load();
        }
    }
}
