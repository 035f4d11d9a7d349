/*
 * Holds a reference to the offline banner, which the code-built layout assigns.
 */
using Garlarel.Mobile.Interfaces;
using Garlarel.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Garlarel.Mobile.Views
{
    public partial class ProgressPage : BaseView, INavigable
    {
        private global::Xamarin.Forms.PancakeView.PancakeView notConnectedBloc;
    }
}
