/*
 * Movement directions, and the commands a screen's Update returns to the main game loop.
 */
namespace DarkHeartDungeon
{
    public enum MoveDirection { Undecided, Still, Up, Down, Left, Right }
    public enum SystemCommand { GoToTitleScreen, GoToGameScreen, LoadContent, Exit, DoNothing }
}
