/*
 * Routes a shared Forms effect to the platform implementation registered under its id.
 */
using Xamarin.Forms;

namespace Garlarel.Mobile.Effects
{
    public class NoShiftEffect : RoutingEffect
    {
        public NoShiftEffect() :
            base("AlneTo.NoShiftEffect")
        {
        }
    }
}
