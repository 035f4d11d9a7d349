/*
 * Code-behind for the exam details page. It loads the compiled XAML layout, attaches a new
 * ExamDetailsViewModel as the binding context, and clears list selection so a tapped result row
 * does not stay selected.
 */
namespace Garlarel.Mobile.Views
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    using Garlarel.Mobile.Interfaces;
    using Garlarel.Mobile.ViewModels;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExamDetailsPage : BaseView, INavigable
    {
        public INavigation Nav => Navigation;

        public PageType PageType { get; set; } = PageType.NavigationModal;

        public ExamDetailsPage()
        {
            InitializeComponent();

            BindingContext = new ExamDetailsViewModel();
        }

        /// <summary>
        /// Setting SelectedItem back to null makes rows act as taps only.
        /// </summary>
        void ExamResultsListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }
    }
}
