/*
 * Drives the title screen the way a player would, by clicking fixed screen points and running
 * frames until TitleScreen.Update returns a command other than DoNothing. Open sets the campaign
 * and loads MetaData before building the title. It then runs enough frames to finish the opening
 * slide. The first test starts a new run from a chosen section and reads the saved run back. The
 * second saves a floor first and expects Play to go straight to the game.
 */
using Microsoft.Xna.Framework;
using Xunit;

namespace DarkHeartDungeon.Tests
{
    /// <summary>The title's way into a run, through its buttons.</summary>
    public class TitleTests : GameTest
    {
        static readonly Point MainPlay = new Point(100, 580), StartNext = new Point(580, 580), SetupPlay = new Point(300, 690);

        TitleScreen title;
        SystemCommand command = SystemCommand.DoNothing;

        // Runs frames (a menu slide takes 60) until the title hands over to GameMain.
        void Frames(int n)
        {
            // Once a command comes back the loop no longer runs, so frames after the hand-over
            // leave the title untouched.
            for (int i = 0; i < n && command == SystemCommand.DoNothing; i++)
                command = title.Update();
        }

        void Click(Point p) => Play.Click(() => Frames(1), p);

        void Open()
        {
            Play.Campaign("Dungeon");
            MetaData.Load();
            title = new TitleScreen();
            title.Initialize();
            title.LoadContent(TestGame.ContentManager);
            // Sixty-one frames outlast the sixty-frame menu slide.
            Frames(61);
        }

        [Fact]
        public void PlayWithoutASaveStartsANewRunOnTheChosenSection()
        {
            Open();
            // Three torches set here let the last check show that a new run resets them to 0.
            SaveData.Torches = 3;
            Click(MainPlay);
            Frames(61);
            Assert.Equal(1, Play.Get<int>(title, "menu"));

            // The next section is locked until its trophy is won; then the selector stops at the next.
            Click(StartNext);
            Assert.Equal(MetaData.FloorSections[0], title.GetSection());
            ProgressData.EyePoker = true;
            Click(StartNext);
            Click(StartNext);
            Assert.Equal(MetaData.FloorSections[1], title.GetSection());

            Click(SetupPlay);
            Frames(61);
            Assert.Equal(SystemCommand.GoToGameScreen, command);
            SaveData.Load();
            Assert.Equal(new[] { MetaData.FloorSectionNumbers[1], 4, 0 }, new[] { SaveData.Floor, SaveData.Health, SaveData.Torches });
        }

        [Fact]
        public void PlayWithASaveGoesStraightToTheGame()
        {
            // The saved floor, made before Open, is what sends Play straight to the game instead
            // of the section menu.
            SaveData.Floor = 5;
            SaveData.Save();
            Open();
            Click(MainPlay);
            Assert.Equal(3, Play.Get<int>(title, "nextMenu"));
            Frames(61);
            Assert.Equal(SystemCommand.GoToGameScreen, command);
            SaveData.Load();
            Assert.Equal(5, SaveData.Floor);
        }
    }
}
