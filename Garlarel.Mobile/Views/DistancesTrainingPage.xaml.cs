/*
 * Builds the page from its compiled XAML layout, then binds it to a new DistancesTrainingViewModel
 * instance created for each page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Garlarel.Mobile.ViewModels;

namespace Garlarel.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DistancesTrainingPage : ContentPage
    {
        public DistancesTrainingPage()
        {
            InitializeComponent();

            BindingContext = new DistancesTrainingViewModel();
        }
    }
}
