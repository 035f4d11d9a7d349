/*
 * Shows the login screen as a navigation-root page, bound to a new LoginViewModel, and exposes its
 * Navigation through INavigable.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Garlarel.Mobile.ViewModels;
using Garlarel.Mobile.Interfaces;

namespace Garlarel.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : BaseView, INavigable
    {
        public INavigation Nav { get => this.Navigation; }
        public PageType PageType { get; set; } = PageType.NavigationRoot;

        public LoginPage()
        {
            InitializeComponent();
            // Each page instance creates its own view model, so instances share no login state.
            BindingContext = new LoginViewModel();
        }
    }
}
