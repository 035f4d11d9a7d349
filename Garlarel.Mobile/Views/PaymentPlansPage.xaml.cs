/*
 * Modal page that builds its generated UI and then binds it to a new PaymentPlansViewModel.
 */
using Garlarel.Mobile.Interfaces;
using Garlarel.Mobile.Models;
using Garlarel.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Garlarel.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentPlansPage : BaseView, INavigable
    {
        public INavigation Nav => base.Navigation;

        public PageType PageType { get; set; } = PageType.NavigationModal;

        public PaymentPlansPage()
        {
            InitializeComponent();
            // BindingContext is set after InitializeComponent, so the bindings made there resolve
            // against this view model.
            BindingContext = new PaymentPlansViewModel();
        }
    }
}
