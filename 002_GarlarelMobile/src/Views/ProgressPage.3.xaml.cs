using Garlarel.Mobile.Interfaces;
using Garlarel.Mobile.ViewModels;
using Garlarel.Mobile.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Garlarel.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Views\\ProgressPage.xaml")]
    public partial class ProgressPage : BaseView, INavigable
    {
        private global::Xamarin.Forms.PancakeView.PancakeView notConnectedBloc;

        private void __InitComponentRuntime()
        {
            this.LoadFromXaml(typeof(ProgressPage));
            notConnectedBloc = this.FindByName<global::Xamarin.Forms.PancakeView.PancakeView>("notConnectedBloc");
        }
    }
}
