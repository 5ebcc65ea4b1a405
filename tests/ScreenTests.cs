using Xunit;

namespace DarkHeartDungeon.Tests
{
    public class ScreenTests
    {
        [Fact]
        public void GraphicsDeviceIsCreated()
        {
            Assert.NotNull(TestGame.Instance.GraphicsDevice);
        }
    }
}
