/*
 * Base page that applies Material visuals and forwards appearing and disappearing events to its
 * BaseViewModel before the base handlers run.
 */
using Garlarel.Mobile.ViewModels;
using Xamarin.Forms;

namespace Garlarel.Mobile.Views
{
    public class BaseView : ContentPage
    {
        #region Fields
        BaseViewModel _viewModel;
        #endregion

        #region Constructors
        public BaseView()
        {
            Visual = VisualMarker.Material;
        }
        #endregion
        #region Methods
        protected override void OnAppearing()
        {
            ViewModel?.OnAppearing();
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            ViewModel?.OnDisappearing();
            base.OnDisappearing();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Caches the first non-null cast of BindingContext, so a later BindingContext change is
        /// not picked up; a context that is not a BaseViewModel gives null and the forwarding is
        /// skipped.
        /// </summary>
        public BaseViewModel ViewModel => _viewModel ?? (_viewModel = BindingContext as BaseViewModel);

        #endregion
    }
}
