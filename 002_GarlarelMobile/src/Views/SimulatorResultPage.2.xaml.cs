using Garlarel.Mobile.Controls;
using Garlarel.Mobile.Interfaces;
using Garlarel.Mobile.ViewModels;
using Xamarin.Forms;

namespace Garlarel.Mobile.Views
{
    public partial class SimulatorResultPage : CustomContentPage, INavigable
    { }
}
