using Garlarel.Mobile.Interfaces;
using Xamarin.Forms.Xaml;

namespace Garlarel.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentPlansPage : BaseView, INavigable
    {
    }
}
