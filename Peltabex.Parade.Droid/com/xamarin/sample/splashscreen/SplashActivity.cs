/*
 * Launcher activity that shows only its splash theme and starts MainActivity each time it resumes.
 * NoHistory keeps it out of the back stack once the user has left it.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Util;
using System;
using System.Threading.Tasks;
using Peltabex.Parade.Droid;

namespace com.xamarin.sample.splashscreen
{
    [Activity(Theme="@style/MainTheme.Splash", MainLauncher = true, NoHistory = true)]
    public class SplashActivity : AppCompatActivity
    {
        /// <summary>
        /// Log tag made of "X:" and the class name, giving "X:SplashActivity".
        /// </summary>
        static readonly string TAG = "X:" + typeof(SplashActivity).Name;

        public override void OnCreate(Bundle savedInstanceState, PersistableBundle persistentState)
        {
            base.OnCreate(savedInstanceState, persistentState);
            Log.Debug(TAG, "SplashActivity.OnCreate");
        }

        // Prevent the back button from canceling the startup process.
        public override void OnBackPressed() { }

        protected override void OnResume()
        {
            base.OnResume();

            // Application.Context, not this activity, is the Intent's context; MainActivity starts
            // on every resume, not only the first.
            StartActivity(new Intent(Application.Context, typeof(MainActivity)));
        }

        private async void SimulateStartup()
        {
            Log.Debug(TAG, "Performing some startup work that takes a bit of time.");
            await Task.Delay(1); // Simulate a bit of startup work.

            Log.Debug(TAG, "Startup work is finished - starting MainActivity.");
        }
    }
}
