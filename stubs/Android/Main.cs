// Stands in for the Android host: what the platform does when the app is launched from its icon,
// which is to create the main launcher activity and call its OnCreate (with no saved state on a
// fresh launch).
namespace AndroidHost
{
    public static class Program
    {
        static void Main()
        {
            new AndroidVersion.Activity1().PerformCreate(null);
        }
    }
}
