/*
 * Progress page entry point: it builds the code-defined layout, binds a new ProgressViewModel and
 * defaults to plain, non-modal navigation.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Garlarel.Mobile.ViewModels;
using Garlarel.Mobile.Interfaces;

namespace Garlarel.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgressPage : BaseView, INavigable
	{
        public INavigation Nav { get => Navigation; }
        public PageType PageType { get; set; } = PageType.Navigation;

        public ProgressPage ()
		{
			InitializeComponent ();
            this.BindingContext = new ProgressViewModel();
        }
	}
}
