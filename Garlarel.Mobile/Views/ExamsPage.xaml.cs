/*
 * Constructs the exams tab. It first runs the code-built InitializeComponent, then sets a new
 * ExamsViewModel as the binding context that all of that layout's string-path bindings resolve
 * against.
 */
using Garlarel.Mobile.Interfaces;
using Garlarel.Mobile.ViewModels;
using Garlarel.SDK.Models;
using Xamarin.Forms;

namespace Garlarel.Mobile.Views
{
    public partial class ExamsPage : BaseView, INavigable
    {
        public INavigation Nav => this.Navigation;

        public PageType PageType { get; set; } = PageType.RootTabbed;

        public ExamsPage()
        {
            InitializeComponent();

            BindingContext = new ExamsViewModel();
        }
    }
}
