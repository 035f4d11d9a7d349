/*
 * Modal results page. Its constructor attaches the row template, binds a new
 * SimulatorResultViewModel and keeps a typed reference to it for the back-button handler.
 */
using Garlarel.Mobile.Interfaces;
using Garlarel.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Garlarel.Mobile.Controls;

namespace Garlarel.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SimulatorResultPage : CustomContentPage, INavigable
    {
         private SimulatorResultViewModel _viewModel;

        public INavigation Nav { get => Navigation; }

        public PageType PageType { get; set; } = PageType.NavigationModal;

         public SimulatorResultPage()
        {
            InitializeComponent();
            DetailsListView.ItemTemplate = CreateResultDetailsTemplate();

            BindingContext = new SimulatorResultViewModel();

            // This casts the base class's ViewModel to the concrete type, so it relies on
            // BindingContext having been set on the line above.
            this._viewModel = (SimulatorResultViewModel)ViewModel;
        }

        /// <summary>
        /// Clearing the selection keeps a tapped row from staying highlighted.
        /// </summary>
        private void DetailsListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }

        protected override bool OnBackButtonPressed()
        {
            if (_viewModel.GoHomeCommand.CanExecute(null))
            {
                _viewModel.GoHomeCommand.Execute(null);
            }
            // Returning true consumes every hardware back press, so the default pop never runs.
            return true;
        }
    }
}
