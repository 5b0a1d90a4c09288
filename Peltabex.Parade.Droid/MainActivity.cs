/*
 * Hosts the Xamarin.Forms app in a portrait-only activity. It sets the tab and toolbar layouts,
 * runs the base setup, registers itself with the current-activity plugin and asks for fine and
 * coarse location. It then starts Forms with the experimental CarouselView flag and loads App.
 * Permission results go to the permissions plugin before the base handler.
 */
using Android;
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Plugin.CurrentActivity;
using Android.Support.V4.App;
using Plugin.Permissions;

namespace Peltabex.Parade.Droid
{
    [Activity(Label = "Peltabex.Parade", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = false, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.ScreenSize | global::Android.Content.PM.ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            // Set before base.OnCreate so the base setup picks up these layouts.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(bundle);

            CrossCurrentActivity.Current.Init(this, bundle);

            // The request runs asynchronously; the user's answer arrives in
            // OnRequestPermissionsResult with request code 1.
            ActivityCompat.RequestPermissions(this, new string[] { Manifest.Permission.AccessFineLocation, Manifest.Permission.AccessCoarseLocation }, 1);
            
            // Flags must be set before Forms.Init to take effect.
            Forms.SetFlags(new string[] { "CarouselView_Experimental" });
            Forms.Init(this, bundle);
            LoadApplication(new App());
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
