/*
 * Base page that uses Material visuals and forwards its own appear and disappear events to a view
 * model taken from the binding context. It also exposes two bindable properties, a back-button
 * override flag (default false) and a back-button command (default null), so XAML can bind them.
 */
using System.Windows.Input;

using Xamarin.Forms;

using Garlarel.Mobile.ViewModels;

namespace Garlarel.Mobile.Controls
{
    public class CustomContentPage : ContentPage
    {
        private BaseViewModel _viewModel;

        public CustomContentPage()
        {
            Visual = VisualMarker.Material;
        }

        public static readonly BindableProperty EnableBackButtonOverrideProperty =
          BindableProperty.Create("EnableBackButtonOverride", typeof(bool), typeof(CustomContentPage), false);
        public static readonly BindableProperty NavBackButtonCommandProperty =
          BindableProperty.Create("NavBackButtonCommand", typeof(ICommand), typeof(CustomContentPage), null);

        public bool EnableBackButtonOverride
        {
            get { return (bool)GetValue(EnableBackButtonOverrideProperty); }
            set { SetValue(EnableBackButtonOverrideProperty, value); }
        }
        public ICommand NavBackButtonCommand
        {
            get { return (ICommand)GetValue(NavBackButtonCommandProperty); }
            set { SetValue(NavBackButtonCommandProperty, value); }
        }

        protected override void OnAppearing()
        {
            // The view model hook runs before the base page handler.
            ViewModel?.OnAppearing();
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            ViewModel?.OnDisappearing();
            base.OnDisappearing();
        }

        /// <summary>
        /// The first successful cast of BindingContext is cached in _viewModel. A null cast is
        /// retried on each access, but once a view model is cached, later BindingContext changes
        /// are not seen.
        /// </summary>
        public BaseViewModel ViewModel => _viewModel ?? (_viewModel = BindingContext as BaseViewModel);
    }
}
