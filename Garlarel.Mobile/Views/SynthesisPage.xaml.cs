/*
 * Xamarin.Forms page that exposes its Navigation through INavigable, defaults to modal
 * presentation, and binds to a new SynthesisViewModel when constructed.
 */
using Garlarel.Mobile.Interfaces;
using Garlarel.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Garlarel.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SynthesisPage : BaseView, INavigable
    {
        public INavigation Nav => this.Navigation;
        /// <summary>
        /// The setter lets callers replace the NavigationModal default.
        /// </summary>
        public PageType PageType { get; set; } = PageType.NavigationModal;

        public SynthesisPage()
        {
            InitializeComponent();
            // Each page instance gets its own view model.
            BindingContext = new SynthesisViewModel();
        }
    }
}
