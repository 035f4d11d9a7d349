/*
 * Builds the profile page's UI, binds it to a new UserProfileViewModel and clears list selections
 * after each tap.
 */
using Garlarel.Mobile.Controls;
using Garlarel.Mobile.Interfaces;
using Garlarel.Mobile.Models;
using Garlarel.Mobile.ViewModels;
using Garlarel.SDK.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Garlarel.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserProfilePage : BaseView, INavigable
    {
        public INavigation Nav => Navigation;
        public PageType PageType { get; set; } = PageType.NavigationModal;
        public UserProfilePage()
        {
            InitializeComponent();
            // Each page instance creates its own view model, so instances share no state through
            // their binding context.
            BindingContext = new UserProfileViewModel();
        }

        /// <summary>
        /// Resetting SelectedItem to null leaves no row selected, so tapping the same row again
        /// still counts as a change.
        /// </summary>
        private void UserInfoListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ExtendedListView)sender).SelectedItem = null;
        }
    }
}
