/*
 * Code-behind for a compiled XAML page that builds its layout, binds a new SynthesesViewModel and
 * exposes its navigation stack through INavigable.
 */
using Garlarel.Mobile.Interfaces;
using Garlarel.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Garlarel.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SynthesesPage : BaseView, INavigable
    {
        public INavigation Nav => Navigation;

        public PageType PageType { get; set; } = PageType.Navigation;
        public SynthesesPage()
        {
            InitializeComponent();

            // Each page instance creates its own view model, so no binding state is shared between
            // pages.
            BindingContext = new SynthesesViewModel();
        }
    }
}
