/*
 * Loads compiled XAML, binds a fresh IntroductionViewModel, and exposes this page's navigation
 * stack and page kind.
 */
using Xamarin.Essentials;

using Garlarel.Mobile.ViewModels;
using Garlarel.Mobile.Interfaces;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Garlarel.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class IntroductionPage : BaseView, INavigable
	{
		public INavigation Nav { get { return Navigation; } }

		/// <summary>
		/// Defaults to NavigationRoot unless a caller assigns another kind.
		/// </summary>
		public PageType PageType { get; set; } = PageType.NavigationRoot;

		public IntroductionPage()
		{
			InitializeComponent();

			BindingContext = new IntroductionViewModel();
		}
	}
}
