/*
 * Maps view-model types to pages and drives Xamarin.Forms navigation for the app. Every forward
 * navigation goes through InternalNavigateToAsync. It builds the page by naming convention and
 * then either replaces Application.Current.MainPage, pushes the page modally inside a new
 * NavigationPage, or pushes it on the current stack. It then awaits the page view model's
 * InitializeAsync with the caller's parameters. GetNavigationPage chooses whose Navigation to use,
 * and it expects MainPage to be either a NavigationPage or a RootPage whose Detail is a
 * NavigationPage.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Garlarel.Mobile.Helpers;
using Garlarel.Mobile.ViewModels;
using Garlarel.Mobile.Views;
using Xamarin.Forms;

namespace Garlarel.Mobile.Services
{
    public class NavigationService : INavigationService
    {
        public async Task InitializeAsync()
        {
            // A stored token together with a licence id above zero leads to the root screen; a
            // missing token or a licence id of 0 leads to the introduction screen.
            if (!string.IsNullOrEmpty(Settings.AccessToken) && Settings.UserLicenceId > 0)
                await NavigateToAsync<RootViewModel>();
            else
                await NavigateToAsync<IntroductionViewModel>();
        }

        public Task NavigateToAsync<TViewModel>(params object[] parameters) where TViewModel : BaseViewModel
        {
            return InternalNavigateToAsync(typeof(TViewModel), parameters, false);
        }

        /// <summary>
        /// Passing true always makes the target the new MainPage, wrapped in its own
        /// NavigationPage, which drops the whole previous stack.
        /// </summary>
        public Task NavigateToMainAsync<TViewModel>(params object[] parameters) where TViewModel : BaseViewModel
        {
            return InternalNavigateToAsync(typeof(TViewModel), parameters, true);
        }

        public Task NavigateBackAsync()
        {
            var page = GetNavigationPage();
            // An open modal is closed first; only when no modal is open is the normal stack
            // popped.
            return page.Navigation.ModalStack.Count > 0 ? page.Navigation.PopModalAsync() : page.Navigation.PopAsync();
        }

        public Task ClosePageAsync()
        {
            Page navigationPage = GetNavigationPage();
            return navigationPage.Navigation.PopAsync();
        }

        public Task NavigateBackToRootAsync(bool useModalNavigation = true)
        {
            // With modal navigation the current detail page is used, so PopModalAsync closes the
            // modal opened over it.
            Page navigationPage = GetNavigationPage(useModalNavigation);
            if (useModalNavigation)
                return navigationPage.Navigation.PopModalAsync();
            return navigationPage.Navigation.PopToRootAsync(); 
        }

        public Task RemoveLastFromBackStackAsync()
        {
            var mainPage = GetNavigationPage();

            // Needs at least two pages on the stack: it removes the one just below the visible
            // page.
            mainPage.Navigation.RemovePage(
                mainPage.Navigation.NavigationStack[mainPage.Navigation.NavigationStack.Count() - 2]);

            return Task.FromResult(true);
        }

        public Task RemoveBackStackAsync()
        {
            var mainPage = GetNavigationPage();

            // Walks from the page below the top down to the root, so each removal leaves the lower
            // indices still to be visited unchanged; only the visible page remains.
            for (int i = mainPage.Navigation.NavigationStack.Count() - 2; i >= 0; i--)
            {
                var page = mainPage.Navigation.NavigationStack[i];
                mainPage.Navigation.RemovePage(page);
            }

            return Task.FromResult(true);
        }

        private async Task InternalNavigateToAsync(Type viewModelType, object[] parameters, bool forceMainPage)
        {
            Page page = CreatePage(viewModelType);
            // Introduction pages always start a fresh navigation root, like forced main pages.
            if (forceMainPage || page is IntroductionPage)
            {
                Application.Current.MainPage = CreateNavigationPage(page);
            }
            else if (page is RootPage rootPage)
            {
                Application.Current.MainPage = page;
                // The RootPage's own view model is still initialized at the end, after its tab
                // children.
                await InitializeRootPageAsync(rootPage, parameters);
            }
            else
            {
                // Outside iOS the navigation bar is hidden on pushed pages.
                if (Device.RuntimePlatform != "iOS")
                    NavigationPage.SetHasNavigationBar(page, false);
               
                Page mainPage = GetNavigationPage();
                // From the root screen, with no modal open yet, the page opens as a modal inside
                // its own NavigationPage; any later page is pushed onto that modal's stack through
                // GetNavigationPage.
                if (Application.Current.MainPage is RootPage && mainPage.Navigation.ModalStack.Count == 0)
                {
                    // On iOS a toolbar item is added so the modal can be closed.
                    if (Device.RuntimePlatform == "iOS")
                        page.ToolbarItems.Add(new ToolbarItem()
                        {
                            Text = "Fermer",
                            Command = new Command(async () => { await NavigateBackToRootAsync(); })
                        });
                    await mainPage.Navigation.PushModalAsync(CreateNavigationPage(page));
                }
                else
                {
                    await mainPage.Navigation.PushAsync(page);
                }
            }

            // The page constructor must set BindingContext to a BaseViewModel, otherwise this call
            // fails.
            await (page.BindingContext as BaseViewModel).InitializeAsync(parameters);
        }

        //+ FIND VIEW FROM VIEWMODEL
        private Type GetPageTypeForViewModel(Type viewModelType)
        {
            // Naming rule: "RootViewModel" maps to "Garlarel.Mobile.Views.RootPage", looked up in
            // the view model's assembly.
            var viewType = "Garlarel.Mobile.Views." + viewModelType.Name.Replace("ViewModel", "Page");
            // The page type is looked up in the view model's assembly; Type.GetType returns null
            // when no such type exists, which CreatePage turns into an exception.
            var viewAssemblyName = viewModelType.GetTypeInfo().Assembly.FullName;
            return Type.GetType(string.Format(CultureInfo.InvariantCulture, "{0}, {1}", viewType, viewAssemblyName));
        }

        //+ CREATE PAGE
        private Page CreatePage(Type viewModelType)
        {
            Type pageType = GetPageTypeForViewModel(viewModelType);
            if (pageType == null)
                throw new Exception($"Cannot locate page type for {viewModelType}");
            // The page type needs a public parameterless constructor.
            return Activator.CreateInstance(pageType) as Page;
        }

        private Page GetNavigationPage(bool useModalNavigation = false)
        {
            if (Application.Current.MainPage is NavigationPage navigationPage)
                return navigationPage;

            // When MainPage is not a NavigationPage it must be a RootPage whose Detail is a
            // NavigationPage, or these casts throw.
            Page currentPage = ((NavigationPage)((RootPage)Application.Current.MainPage).Detail).CurrentPage;
            if (useModalNavigation)
                return currentPage;
            if (currentPage.Navigation.ModalStack.Count > 0)
                return currentPage.Navigation.ModalStack[0];
            return currentPage;
        }

        //+ CREATE NAVIGATION PAGE
        private NavigationPage CreateNavigationPage(Page page)
        {
            return new NavigationPage(page);
        }

        //+ INITIALIZE ROOT PAGE
        private async Task InitializeRootPageAsync(FlyoutPage flyoutPage, object[] parameters)
        {
            var detailNavigationPage = flyoutPage.Detail as NavigationPage;
            // Detail's current page must be a TabbedPage; each tab's view model gets the same
            // parameters, one after another.
            foreach (var item in ((TabbedPage)detailNavigationPage.CurrentPage).Children)
            {
                await (item.BindingContext as BaseViewModel).InitializeAsync(parameters);
            }
        }
    }
}
