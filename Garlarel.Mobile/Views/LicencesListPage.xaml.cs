/*
 * Compiled-XAML page that binds a new LicencesListViewModel and exposes its Navigation stack
 * through INavigable, with PageType defaulting to Navigation.
 */
using Garlarel.Mobile.Interfaces;
using Garlarel.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Garlarel.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LicencesListPage : BaseView, INavigable
	{
		public INavigation Nav => Navigation;
		public PageType PageType { get; set; } = PageType.Navigation;

		public LicencesListPage()
		{
			InitializeComponent();
			// Each page instance creates its own view model, so list state is not shared between
			// pages.
			BindingContext = new LicencesListViewModel();
		}
	}
}
