/*
 * Builds the simulator answers page from compiled XAML and gives it a new view model to bind
 * against.
 */
using Rg.Plugins.Popup.Pages;
using Syncfusion.XForms.Accordion;
using Garlarel.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Garlarel.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SimulatorAnswersPage : BaseView
    {
        public SimulatorAnswersPage()
        {
            InitializeComponent();
            // Set after InitializeComponent, so the controls the XAML built inherit this instance
            // as their binding source.
            BindingContext = new SimulatorAnswersViewModel();
        }
    }
}
