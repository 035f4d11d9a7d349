/*
 * Defines a popup page built from its XAML markup that closes itself with an animated pop when its
 * Button_Clicked handler runs.
 */
using System;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.Device;


namespace Garlarel.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterInfoPopup : PopupPage
    {
        public RegisterInfoPopup()
        {
            InitializeComponent();
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            // Pops the most recently pushed popup from the shared popup stack rather than
            // targeting this page by reference.
            await PopupNavigation.Instance.PopAsync(animate: true);
        }

    }
}
