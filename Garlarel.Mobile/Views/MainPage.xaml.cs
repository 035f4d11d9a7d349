/*
 * Tabbed page that exposes its own Navigation through INavigable and, once its XAML is loaded,
 * shows or hides the theory tab by the stored licence id.
 */
using System.Linq;
using Garlarel.Mobile.Interfaces;
using Garlarel.Mobile.ViewModels;
using Garlarel.Mobile.Helpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;


namespace Garlarel.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : Xamarin.Forms.TabbedPage, INavigable
    {
        public PageType PageType { get; set; }

        public INavigation Nav => this.Navigation;

        public MainPage()
        {
            InitializeComponent();
            // Ids 4, 5 and 6 remove the tab; others re-add it only if missing, avoiding a
            // duplicate.
            if (new int[]{ 4, 5, 6 }.Contains(Settings.UserLicenceId))
            {
                Children.Remove(theoryPage);
            }
            else if (!Children.Contains(theoryPage))
            {
                Children.Add(theoryPage);
            }
        }

    }
}
