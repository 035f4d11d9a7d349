/*
 * Displays one image in a popup page and closes the topmost popup when the page's button is
 * clicked.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Garlarel.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FullScreenImagePopup : PopupPage
    {
        public FullScreenImagePopup(string image)
        {
            InitializeComponent();
            // The string converts implicitly to an ImageSource, as a file path or a URI.
            fullScreenImage.Source = image;
        }

        async void Button_Clicked(object sender, EventArgs e)
        {
            // Closes the top popup on the shared popup stack.
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
