/*
 * Code-behind for a compiled XAML page that builds its layout, binds it to a new
 * ChaptersListViewModel, and exposes its Navigation and PageType through INavigable.
 */
using Garlarel.Mobile.Interfaces;
using Garlarel.Mobile.Services;
using Garlarel.Mobile.ViewModels;
using Garlarel.SDK.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Garlarel.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChaptersListPage : BaseView, INavigable
    {
        public INavigation Nav => Navigation;
        public PageType PageType { get; set; } = PageType.Navigation;
        public ChaptersListPage()
        {
            InitializeComponent();
            // Each page instance gets its own view model, set after InitializeComponent has built
            // the layout.
            BindingContext = new ChaptersListViewModel();
        }
    }
}
