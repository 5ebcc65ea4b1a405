// Stands in for the Android runtime's .NET bindings (the .NET for Android workload, Mono.Android):
// only the types and members src/AndroidVersion/Activity1.cs uses, so that it builds and starts on
// the desktop.
using System;

namespace Android.App
{
    /// <summary>Registers an activity in the app manifest; here it only carries the named arguments.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool AlwaysRetainTaskState { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity
    {
        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
        }

        /// <summary>
        /// What the platform does when it starts the activity: it calls OnCreate. Internal, so only
        /// the host (Main.cs) can call it, as only Android can on a device.
        /// </summary>
        internal void PerformCreate(Android.OS.Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }

        /// <summary>There is no view hierarchy on the desktop; the game draws in its own window, so
        /// any view, null included, is accepted.</summary>
        public void SetContentView(Android.Views.View view)
        {
        }
    }
}

namespace Android.OS
{
    public sealed class Bundle
    {
    }
}

namespace Android.Views
{
    public class View
    {
    }
}

namespace Android.Content
{
}

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        SingleInstance = 3,
    }

    public enum ScreenOrientation
    {
        SensorLandscape = 6,
    }

    [Flags]
    public enum ConfigChanges
    {
        Keyboard = 0x10,
        KeyboardHidden = 0x20,
        Orientation = 0x80,
        ScreenSize = 0x400,
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>On Android this fixes up the resource ids of referenced libraries; there are
        /// none here.</summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Widget
{
}

namespace Java.IO
{
}
