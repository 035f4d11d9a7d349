/*
 * Describes a navigable page by how it is shown, as one of the PageType kinds, and by the
 * INavigation it uses.
 */
using Garlarel.Mobile.ViewModels;
using Xamarin.Forms;

namespace Garlarel.Mobile.Interfaces
{
    public interface INavigable
    {
        PageType PageType { get; set; }
        INavigation Nav { get; }
    }

    public enum PageType
    {
        Root,
        RootTabbed,
        FlyoutPage,
        Navigation,
        NavigationRoot,
        NavigationModal,
        Popup
    }
}
