/*
 * Compiled-XAML page that exposes its navigation stack through INavigable and binds itself to a
 * new ExercicesViewModel.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Garlarel.Mobile.ViewModels;
using Garlarel.Mobile.Interfaces;

namespace Garlarel.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ExercicesPage : BaseView, INavigable
	{
		public INavigation Nav => Navigation;
		public PageType PageType { get; set; } = PageType.Navigation;

		public ExercicesPage ()
		{
			InitializeComponent ();

            // Each constructed page gets its own separate view model instance.
            this.BindingContext = new ExercicesViewModel();
        }
    }
}
