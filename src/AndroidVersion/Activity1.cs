using System;
using System.CodeDom.Compiler;
using Android.App;
using Android.Content.PM;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using DarkHeartDungeon;
namespace AndroidVersion
{
    [Activity(Label = "@string/ApplicationName"
        , MainLauncher = true
        , Icon = "@drawable/icon"
        , Theme = "@style/Theme.Splash"
        , AlwaysRetainTaskState = true
        , LaunchMode=Android.Content.PM.LaunchMode.SingleInstance
        , ScreenOrientation = ScreenOrientation.SensorLandscape
        , ConfigurationChanges= 
        ConfigChanges.Orientation
        | ConfigChanges.Keyboard
        | ConfigChanges.KeyboardHidden
        | ConfigChanges.ScreenSize)]
    public class Activity1 : AndroidGameActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            var game = new GameMain();
            SetContentView((View)game.Services.GetService(typeof(View)));

            game.Run();
        }
    }
}



#region Resource
namespace AndroidVersion
{
    /// <summary>
    ///  This class was created automatically.
    /// </summary>
    [GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
    public partial class Resource
    {
        static Resource()
        {
            global::Android.Runtime.ResourceIdManager.UpdateIdValues();
        }

        public static void UpdateIdValues()
        {
        }

        /// <summary>Aapt attribute values.</summary>
        [GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
        public partial class Attribute
        {
            static Attribute()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private Attribute() { }
        }
        /// <summary>Aapt drawable resources.</summary>
        [GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
        public partial class Drawable
        {
            // aapt resource value: 0x7f020000
            public const int Icon = 2130837504;

            // aapt resource value: 0x7f020001
            public const int Splash = 2130837505;

            static Drawable()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private Drawable() { }
        }

        public partial class String
        {
            // aapt resource value: 0x7f030001
            public const int ApplicationName = 2130903041;

            // aapt resource value: 0x7f030000
            public const int Hello = 2130903040;

            static String()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private String() { }
        }
        /// <summary>Aapt style resources.</summary>
        [GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
        public partial class Style
        {

            // aapt resource value: 0x7f040000
            public const int Theme_Splash = 2130968576;

            static Style()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private Style() { }
        }
    }
}
#endregion
