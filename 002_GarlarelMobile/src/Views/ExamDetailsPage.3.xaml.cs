using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Garlarel.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExamDetailsPage : BaseView, global::Garlarel.Mobile.Interfaces.INavigable
    {
    }
}
