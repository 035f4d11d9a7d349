/*
 * Declares navigation in which the target is picked by a BaseViewModel type argument with optional
 * parameters. It also covers back, close, root and back-stack operations.
 */
using System.Threading.Tasks;
using Garlarel.Mobile.ViewModels;

namespace Garlarel.Mobile.Services
{
    public interface INavigationService
    {
        Task InitializeAsync();

        Task NavigateToAsync<TViewModel>(params object[] parameters) where TViewModel : BaseViewModel;

        Task NavigateToMainAsync<TViewModel>(params object[] parameters) where TViewModel : BaseViewModel;

        Task NavigateBackAsync();

        Task ClosePageAsync();

        /// <summary>
        /// useModalNavigation defaults to true when omitted.
        /// </summary>
        Task NavigateBackToRootAsync(bool useModalNavigation = true);

        Task RemoveLastFromBackStackAsync();

        Task RemoveBackStackAsync();
    }
}
