/*
 * Xamarin.Forms page that loads its compiled XAML, binds a fresh SynthesesListViewModel and
 * exposes its navigation stack through INavigable.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Garlarel.Mobile.ViewModels;
using Garlarel.Mobile.Interfaces;

namespace Garlarel.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SynthesesListPage : BaseView, INavigable
    {
		public INavigation Nav => Navigation;
        public PageType PageType { get; set; } = PageType.Navigation;

		public SynthesesListPage()
		{
			InitializeComponent();
            // Each page gets its own view model instance, so list state isn't shared between
            // pages.
            this.BindingContext = new SynthesesListViewModel();
        }
	}
}
