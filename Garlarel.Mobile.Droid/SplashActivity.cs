/*
 * Launcher activity that shows the splash theme and immediately hands off to MainActivity;
 * NoHistory drops it from the back stack so pressing back there does not return here.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;

namespace Garlarel.Mobile.Droid
{
    [Activity(Label = "@string/app_name", Theme = "@style/Theme.Splash", Icon = "@drawable/ic_launcher",
              MainLauncher = true, NoHistory = true, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,
              Exported = true)]
    public class SplashActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // No layout is set, so only the theme is visible until MainActivity starts.
            InvokeMainActivity();
        }

        private void InvokeMainActivity()
        {
            var intent = new Intent(this, typeof(MainActivity));
            StartActivity(intent);
        }
    }
}
