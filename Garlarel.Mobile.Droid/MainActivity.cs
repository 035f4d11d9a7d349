/*
 * Starts the Forms app on Android and adds an activity that takes the browser redirect ending a
 * web sign-in.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Garlarel.Mobile.Interfaces;
using Xamarin.Forms;

namespace Garlarel.Mobile.Droid
{
    [Activity(Label = "@string/app_name", Theme = "@style/MainTheme", Icon = "@drawable/ic_launcher",
              ScreenOrientation = ScreenOrientation.Portrait,
              ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            // Essentials and Forms are set up, and ILocalize registered, before App is built, so
            // App's constructor can already use them.
            Forms.Init(this, savedInstanceState);
            DependencyService.Register<ILocalize, Localize>();
            LoadApplication(new App());
        }
    }

    /// <summary>
    /// NoHistory keeps the redirect activity off the back stack; the filter lets a browser open it
    /// with VIEW intents of this scheme.
    /// </summary>
    [Activity(NoHistory = true, LaunchMode = LaunchMode.SingleTop, Exported = true)]
    [IntentFilter(new[] { Android.Content.Intent.ActionView },
                  Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
                  DataScheme = "example.drivora.free")]
    public class GoogleSignInCallbackActivity : Xamarin.Essentials.WebAuthenticatorCallbackActivity
    {
    }
}
