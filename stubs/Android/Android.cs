// Stand-in for Android (not to be had here): the activity, context, intent, bundle, log and
// permission types the app's Android head calls. The phone (Phone.cs) runs the activities.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using PhoneStandIn;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    /// <summary>
    /// The phone calls the lifecycle methods; StartActivity and Finish go through the phone.
    /// </summary>
    public class Activity : Context
    {
        public bool IsFinishing { get; internal set; }

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }

        public virtual void OnCreate(Bundle savedInstanceState, PersistableBundle persistentState) => OnCreate(savedInstanceState);

        protected internal virtual void OnStart() { }

        protected internal virtual void OnResume() { }

        protected internal virtual void OnPause() { }

        protected internal virtual void OnStop() { }

        protected internal virtual void OnDestroy() { }

        public virtual void OnBackPressed() => Finish();

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        public void StartActivity(Intent intent) => Phone.Current.StartActivity(intent);

        public void Finish() => Phone.Current.Finish(this);
    }
}

namespace Android.Content
{
    public class Context
    {
    }

    public class Intent
    {
        /// <summary>
        /// The context is ignored and only the activity type is kept as Component, whereas an
        /// Android Intent builds its component from the context's package and the class.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public Type Component { get; }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }

    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }

    public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    public class PersistableBundle
    {
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Android.Util
{
    public static class Log
    {
        /// <summary>
        /// Writes to the debug output and always returns 0, unlike Android's Log, which writes to
        /// the system log and returns the number of bytes written.
        /// </summary>
        public static int Debug(string tag, string msg)
        {
            System.Diagnostics.Debug.WriteLine(tag + ": " + msg);
            return 0;
        }
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.App.Activity
    {
    }
}

namespace Android.Support.V4.App
{
    public static class ActivityCompat
    {
        /// <summary>
        /// The stand-in user grants every permission asked for; the answer arrives later on the
        /// main thread, as on a phone.
        /// </summary>
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) =>
            Phone.Current.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, Array.ConvertAll(permissions, p => Permission.Granted)));
    }
}

namespace Plugin.CurrentActivity
{
    public class CrossCurrentActivity
    {
        public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();

        public Android.App.Activity Activity { get; set; }

        /// <summary>
        /// Only stores this activity and ignores the bundle; the plugin's Init also hooks lifecycle
        /// callbacks so Activity follows later activities, which this stub never does.
        /// </summary>
        public void Init(Android.App.Activity activity, Bundle bundle) => Activity = activity;
    }
}

namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        /// <summary>
        /// The last answer handed on for each permission.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, Permission> Results { get; } = new System.Collections.Generic.Dictionary<string, Permission>();

        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            for (var i = 0; i < permissions.Length; i++)
                Results[permissions[i]] = grantResults[i];
        }
    }
}
