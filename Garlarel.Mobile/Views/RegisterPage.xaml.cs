/*
 * Registration screen that exposes its navigation stack and page type through INavigable, binds to
 * a new RegisterViewModel, and ignores the hardware back button.
 */
using Garlarel.Mobile.Interfaces;
using Garlarel.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Garlarel.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterPage : BaseView, INavigable
    {
        public INavigation Nav => this.Navigation;

        public PageType PageType { get; set; } = PageType.Navigation;

        public RegisterPage()
        {
            InitializeComponent();

            BindingContext = new RegisterViewModel();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the platform does not pop this
            // page.
            return true;
        }
    }
}
