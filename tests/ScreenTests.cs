/*
 * Checks the screen effects of ScreenRenderTarget2D: a shift that pushes the screen two pixels one
 * way and back, and a shake that moves and tilts it. The class keeps its state in static members,
 * so each test first runs eleven updates to end any effect left by an earlier test. Each test then
 * starts an effect and steps Update by hand, reading XOffset, YOffset and Rotation after a set
 * number of updates.
 */
using Xunit;

namespace DarkHeartDungeon.Tests
{
    public class ScreenTests
    {
        [Fact]
        public void ShiftRunsItsCourseAndIgnoresNewRequestsMeanwhile()
        {
            // Any effect left by another test ends within eleven updates.
            for (int i = 0; i < 11; i++)
                ScreenRenderTarget2D.Update();
            ScreenRenderTarget2D.ShiftLeft();
            // ShiftUp comes while the left shift is still running, so the checks below expect
            // YOffset to stay at 0.
            ScreenRenderTarget2D.ShiftUp();
            for (int i = 0; i < 5; i++)
                ScreenRenderTarget2D.Update();
            // Five updates in, the test expects the offset at -2; six more must bring it back to
            // 0, so eleven updates cover a whole shift.
            Assert.Equal(-2, ScreenRenderTarget2D.XOffset);
            Assert.Equal(0, ScreenRenderTarget2D.YOffset);

            for (int i = 0; i < 6; i++)
                ScreenRenderTarget2D.Update();
            Assert.Equal(0, ScreenRenderTarget2D.XOffset);
            Assert.Equal(0f, ScreenRenderTarget2D.Rotation);

            ScreenRenderTarget2D.ShiftDown();
            for (int i = 0; i < 5; i++)
                ScreenRenderTarget2D.Update();
            Assert.Equal(2, ScreenRenderTarget2D.YOffset);
            for (int i = 0; i < 6; i++)
                ScreenRenderTarget2D.Update();
            Assert.Equal(0, ScreenRenderTarget2D.YOffset);
        }

        [Fact]
        public void ShakeMovesAndTiltsThenSettles()
        {
            for (int i = 0; i < 11; i++)
                ScreenRenderTarget2D.Update();
            ScreenRenderTarget2D.Shake();
            bool moved = false;
            for (int i = 0; i < 9; i++)
            {
                Assert.InRange(ScreenRenderTarget2D.XOffset, -4, 4);
                Assert.InRange(ScreenRenderTarget2D.Rotation, -0.016f, 0.016f);
                // A shake passes if any one of the nine frames shows an offset or a tilt.
                moved |= ScreenRenderTarget2D.XOffset != 0 || ScreenRenderTarget2D.YOffset != 0 || ScreenRenderTarget2D.Rotation != 0;
                ScreenRenderTarget2D.Update();
            }
            Assert.True(moved);
            ScreenRenderTarget2D.Update();
            ScreenRenderTarget2D.Update();
            Assert.Equal(0f, ScreenRenderTarget2D.Rotation);
            Assert.Equal(0, ScreenRenderTarget2D.XOffset);
        }
    }
}
