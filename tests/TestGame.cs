using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

// The game keeps its state in static classes (SaveData, SettingsData, ControlHelper), so tests
// run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DarkHeartDungeon.Tests
{
    /// <summary>
    /// One hidden game window for all tests: a real GraphicsDevice (under Xvfb) and a
    /// ContentManager on the built Content folder, bound the way GameMain binds them.
    /// </summary>
    public class TestGame : Game
    {
        private static TestGame instance;

        public static TestGame Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TestGame();
                }
                return instance;
            }
        }

        public GraphicsDeviceManager Graphics { get; private set; }

        private TestGame()
        {
            Graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            ((IGraphicsDeviceManager)Graphics).CreateDevice();
            ScreenHelper.Bind(Graphics, Window);
            ScreenRenderTarget2D.Initialize(GraphicsDevice);
            BasicFloor.BindGraphicsDevice(GraphicsDevice);
            TitleScreen.BindGraphicsDevice(GraphicsDevice);
        }

        public static ContentManager ContentManager
        {
            get { return Instance.Content; }
        }
    }
}
