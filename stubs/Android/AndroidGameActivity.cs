// Stands in for MonoGame's Android package (MonoGame.Framework.Android): the activity base class
// that src/AndroidVersion/Activity1.cs derives from.
namespace Microsoft.Xna.Framework
{
    public class AndroidGameActivity : Android.App.Activity
    {
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
    }
}
