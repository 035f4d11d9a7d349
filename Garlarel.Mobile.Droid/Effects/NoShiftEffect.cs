/*
 * Forces the bottom navigation bar's item labels to stay visible once attached, by reaching into
 * the container's view tree; detaching changes nothing back.
 */
using Android.Views;
using Garlarel.Mobile.Droid.Effects;
using Google.Android.Material.BottomNavigation;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ResolutionGroupName("AlneTo")]
[assembly: ExportEffect(typeof(NoShiftEffect), "NoShiftEffect")]

namespace Garlarel.Mobile.Droid.Effects
{
    public class NoShiftEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            // The expected layout is a view group holding the bar as its second child; any other
            // shape makes this a no-op.
            var container = Container.GetChildAt(0) as ViewGroup;
            if (container is null)
                return;

            var bottomBar =
                container.GetChildAt(1) as BottomNavigationView;

            if (bottomBar is null)
                return;

            bottomBar.LabelVisibilityMode = LabelVisibilityMode.LabelVisibilityLabeled;
        }

        protected override void OnDetached()
        {
        }
    }
}
