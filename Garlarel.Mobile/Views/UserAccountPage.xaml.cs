/*
 * Xamarin.Forms page that builds its own UserAccountViewModel as binding context and exposes its
 * Navigation through Nav; list taps are cleared right away so no row stays selected.
 */
using Garlarel.Mobile.Interfaces;
using Garlarel.Mobile.Models;
using Garlarel.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Garlarel.Mobile.Controls;

namespace Garlarel.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserAccountPage : BaseView, INavigable
    {
        public INavigation Nav { get => Navigation; }
        public PageType PageType { get; set; } = PageType.NavigationModal;

        public UserAccountPage()
        {
            InitializeComponent();
            BindingContext = new UserAccountViewModel();
        }

        /// <summary>
        /// Setting null raises ItemSelected again, but the second null assignment changes nothing,
        /// so it stops there.
        /// </summary>
        private void UserInfoListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }
    }
}
