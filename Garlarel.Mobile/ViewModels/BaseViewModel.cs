/*
 * Shared base for view models: it raises PropertyChanged for bindings, holds a title and a busy
 * flag, and gets the navigation and data services from the Xamarin.Forms DependencyService when
 * constructed. Subclasses override InitializeAsync, OnAppearing and OnDisappearing, whose defaults
 * return an already completed task.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using Garlarel.Mobile.Services;

namespace Garlarel.Mobile.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        private string _title;
        private bool _isBusy;

        public BaseViewModel(string title)
        {
            Title = title;
            // Both services are fetched once, here; their private setters keep callers and
            // subclasses from replacing them later.
            NavigationService = DependencyService.Get<INavigationService>();
            DataService = DependencyService.Get<IDataService>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual Task InitializeAsync(params object[] parameters)
        {
            return Task.FromResult(0);
        }

        public virtual Task OnAppearing()
        {
            return Task.FromResult(0);
        }

        public virtual Task OnDisappearing()
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// CallerMemberName supplies the calling member's name when no argument is given, and the
        /// null-conditional call skips raising when nobody is subscribed.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "") =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        System.Globalization.CultureInfo _cultureInfo
        {
            get
            {
                return new System.Globalization.CultureInfo("fr-BE");

            }
        }

        #region Properties

        public string Title
        {
            get => _title;
            set
            {
                // Returning on an equal value avoids a redundant notification and binding refresh.
                if (_title == value)
                    return;

                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// Whether or not we are busy doing stuff.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy == value)
                    return;

                _isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
                // IsNotBusy has no field or setter of its own, so its change has to be announced
                // here alongside IsBusy or bindings to it would go stale.
                OnPropertyChanged(nameof(IsNotBusy));
            }
        }

        /// <summary>
        /// The inverse of IsBusy.
        /// </summary>
        public bool IsNotBusy => !IsBusy;

        /// <summary>
        /// Gets the navigation service.
        /// </summary>
        /// <value>The navigation service.</value>
        public INavigationService NavigationService { get; private set; }

        public IDataService DataService { get; private set; }

        #endregion
    }
}
