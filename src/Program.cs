/*
 * Entry point: creates the game, runs it, and disposes it on exit.
 */
namespace DarkHeartDungeon
{
    public static class Program
    {
        static void Main()
        {
            using (GameMain game = new GameMain())
                game.Run();
        }
    }
}
