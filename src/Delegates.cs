/*
 * Delegate signatures for callbacks that report enabled state, return text, return an index, or
 * just run.
 */
namespace DarkHeartDungeon
{
    public delegate bool EnabledFunction();
    public delegate string DataFunction();
    public delegate int IndexFunction();
    public delegate void Function();
}
