/*
 * Builds the progress dashboard. OnAppearing loads the profile, the licence, the progress score
 * and the chapter results, works out the pass-rate gauge and the premium text, then LoadAdvises
 * picks which advice types fit this user and shows the matching advices. OpenAdvise sends a tapped
 * advice to a page, either by navigation or by switching the main tab through SelectTab.
 * LoadAdvises reads Profile, Licence, SuccessAverage, HasProgress and IsOffline, so it relies on
 * OnAppearing having set them first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Garlarel.Mobile.Helpers;
using Garlarel.Mobile.Models;
using Garlarel.Mobile.Resx;
using Garlarel.Mobile.Views;
using Garlarel.SDK.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Garlarel.Mobile.ViewModels
{
    public class ProgressViewModel : BaseViewModel
    {
        private bool _hasProgress;
        public bool HasProgress
        {
            get => _hasProgress;
            set
            {
                _hasProgress = value;
                OnPropertyChanged(nameof(HasProgress));
                OnPropertyChanged(nameof(HasNoProgress));
            }
        }

        /// <summary>
        /// Derived; HasProgress raises its change notice.
        /// </summary>
        public bool HasNoProgress => !HasProgress;

        private int _successAverage;
        public int SuccessAverage
        {
            get => _successAverage;
            set
            {
                _successAverage = value;
                OnPropertyChanged(nameof(SuccessAverage));
                // SuccessInfo is derived from this value, so it is notified here too.
                OnPropertyChanged(nameof(SuccessInfo));
            }
        }

        private int _successAverageFake;
        public int SuccessAverageFake
        {
            get => _successAverageFake;
            set
            {
                _successAverageFake = value;
                OnPropertyChanged(nameof(SuccessAverageFake));
            }
        }

        /// <summary>
        /// Example: SuccessAverage 72 gives 72%.
        /// </summary>
        public string SuccessInfo => $"{SuccessAverage}%";

        private LicenceCategoryDto _licence;
        public LicenceCategoryDto Licence
        {
            get => _licence;
            set
            {
                _licence = value;
                OnPropertyChanged(nameof(Licence));
            }
        }

        private UserProfile _profile;
        public UserProfile Profile
        {
            get => _profile;
            set
            {
                _profile = value;
                OnPropertyChanged(nameof(Profile));
            }
        }

        private string _remainingDaysMessage;
        public string RemainingDaysMessage
        {
            get => _remainingDaysMessage;
            set
            {
                _remainingDaysMessage = value;
                OnPropertyChanged(nameof(RemainingDaysMessage));
            }
        }

        private bool _showAccount;
        public bool ShowAccount
        {
            get => _showAccount;
            set
            {
                _showAccount = value;
                OnPropertyChanged(nameof(ShowAccount));
            }
        }

        private bool _showPromo;
        public bool ShowPromo
        {
            get => _showPromo;
            set
            {
                _showPromo = value;
                OnPropertyChanged(nameof(ShowPromo));
            }
        }

        private bool _isOffline;
        public bool IsOffline
        {
            get => _isOffline;
            set
            {
                _isOffline = value;
                OnPropertyChanged(nameof(IsOffline));
            }
        }

        public ObservableCollection<ProgressAdvise> AdvisesList { get; } = new ObservableCollection<ProgressAdvise>();

        public Command<ProgressAdvise> OpenAdviseCommand { get; }
        public Command GoToExercicesPageCommand { get; }
        public Command OpenPaymentsCommand { get; }
        public Command OpenProfileCommand { get; }

        public ProgressViewModel() : base(AppResources.title_progress)
        {
            OpenAdviseCommand = new Command<ProgressAdvise>(async (advise) => await OpenAdvise(advise));
            GoToExercicesPageCommand = new Command(() => SelectTab<ExercicesPage>());
            OpenPaymentsCommand = new Command(async () => await NavigationService.NavigateToAsync<PaymentPlansViewModel>());
            OpenProfileCommand = new Command(async () => await NavigationService.NavigateToAsync<UserProfileViewModel>());
        }

        public override async Task OnAppearing()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            // Any exception stops the steps that follow and is dropped; values set before it keep
            // their new state.
            try
            {
                // Read once per appearance and used by LoadAdvises to skip its server checks.
                IsOffline = Connectivity.NetworkAccess == NetworkAccess.None;
                Profile = await DataService.GetUserProfileAsync();
                Licence = await DataService.GetCurrentLicenceCategoryAsync();
                SuccessAverage = await DataService.GetProgressScoreAsync();
                var chapterResults = await DataService.GetChapterResultsAsync();
                // True when at least one chapter has a count above zero; a null list gives false.
                HasProgress = chapterResults?.Any(x => x.Count > 0) == true;
                // The sample gauge shows the share of right answers that passes the exam.
                SuccessAverageFake = 100 * Licence.NbrToSucceed / Licence.NbrQuestions;
                ShowAccount = !Profile.IsAnonymous;
                ShowPromo = !Profile.IsPremium;
                // Only set for a premium profile with an expiry; otherwise the text from an
                // earlier appearance stays. An expiry today shows its hour, any other day the
                // remaining day count.
                if (Profile.IsPremium && Profile.PremiumExpirationDate.HasValue)
                    RemainingDaysMessage = Profile.PremiumExpirationDate.Value.Date == DateTime.Today
                        ? $"Premium jusqu'à {Profile.PremiumExpirationDate.Value:HH:mm}"
                        : $"Premium : {Profile.RemainingDays} jours restants";
                // Runs last because it reads the values set above.
                await LoadAdvises();
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task LoadAdvises()
        {
            // Licence ids 4, 5 and 6 get no theory advice.
            var hasTheory = !new[] { 4, 5, 6 }.Contains(Settings.UserLicenceId);
            // The chatbot advice fits every user.
            var fits = new List<ProgressAdviseType> { ProgressAdviseType.AskToCodeGPT };
            if (Profile.IsAnonymous)
                fits.Add(Profile.IsPremium ? ProgressAdviseType.CreateAccountUrgent : ProgressAdviseType.CreateAccount);
            if (!Profile.IsPremium)
                fits.Add(ProgressAdviseType.GoPremium);
            // Below the pass rate, learning comes first; above it, the exams.
            if (SuccessAverage < SuccessAverageFake)
            {
                // Example: 70 against a gauge of 87 adds exercises and theory, the read-again kind
                // once any chapter has progress; 87 or more adds exams instead.
                fits.Add(ProgressAdviseType.DoSomeExercices);
                if (hasTheory)
                    fits.Add(HasProgress ? ProgressAdviseType.ReadAgainSomeTheory : ProgressAdviseType.ReadSomeTheory);
            }
            else
            {
                fits.Add(ProgressAdviseType.DoSomeExams);
            }
            // The priority game is offered only once some progress exists.
            if (HasProgress)
                fits.Add(ProgressAdviseType.PlayPriorityGame);
            // These checks use the stored premium flag, not Profile.IsPremium, and are skipped
            // offline.
            if (Settings.IsPremiumUser && !IsOffline)
            {
                // The smart test fits only at 100 or more.
                if (await DataService.GetSmartExamAvailabilityPercentageAsync() >= 100)
                    fits.Add(ProgressAdviseType.TakeASmartTest);
                var history = await DataService.GetExamsHistoryAsync();
                // The ultimate test needs licence id 2, at least ten exams and an average at or
                // above NbrToSucceed.
                if (Settings.UserLicenceId == 2 && history.Count >= 10 && history.AverageScore >= Licence.NbrToSucceed)
                    fits.Add(ProgressAdviseType.TakeAUltimateTest);
            }

            // Advices keep the order GetAllAdvises returns them in, minus those whose type is not
            // in fits.
            AdvisesList.Clear();
            foreach (var advise in (await DataService.GetAllAdvises()).Where(x => fits.Contains(x.Type)))
                AdvisesList.Add(advise);
        }

        private async Task OpenAdvise(ProgressAdvise advise)
        {
            // Any type without a case is ignored.
            switch (advise.Type)
            {
                case ProgressAdviseType.DoSomeExercices:
                    SelectTab<ExercicesPage>();
                    break;
                case ProgressAdviseType.ReadSomeTheory:
                    await NavigationService.NavigateToAsync<SynthesesListViewModel>();
                    break;
                case ProgressAdviseType.ReadAgainSomeTheory:
                    // Reading again switches to the theory tab, while a first read opens the list
                    // page on the stack.
                    SelectTab<SynthesesPage>();
                    break;
                case ProgressAdviseType.DoSomeExams:
                    await NavigationService.NavigateToAsync<ExamDetailsViewModel>();
                    break;
                case ProgressAdviseType.PlayPriorityGame:
                    await NavigationService.NavigateToAsync<SimulatorViewModel>(SimulatorTypeDto.Priorities);
                    break;
                case ProgressAdviseType.TakeASmartTest:
                    await NavigationService.NavigateToAsync<SimulatorViewModel>(SimulatorTypeDto.Smart, Settings.UserLicenceId);
                    break;
                case ProgressAdviseType.TakeAUltimateTest:
                    await NavigationService.NavigateToAsync<SimulatorViewModel>(SimulatorTypeDto.Ultimate, Settings.UserLicenceId);
                    break;
                case ProgressAdviseType.CreateAccount:
                case ProgressAdviseType.CreateAccountUrgent:
                    // Both account advices open registration with the current profile, which
                    // RegisterViewModel reads as its first parameter.
                    await NavigationService.NavigateToAsync<RegisterViewModel>(Profile);
                    break;
                case ProgressAdviseType.GoPremium:
                    await NavigationService.NavigateToAsync<PaymentPlansViewModel>();
                    break;
                case ProgressAdviseType.AskToCodeGPT:
                    await NavigationService.NavigateToAsync<ChatViewModel>(ChatType.Conversation);
                    break;
            }
        }

        private void SelectTab<TPage>() where TPage : Page
        {
            // The cast chain requires the main page to be a flyout whose detail is a navigation
            // page showing a tabbed page; any other layout throws InvalidCastException.
            var tabs = (TabbedPage)((NavigationPage)((FlyoutPage)Application.Current.MainPage).Detail).CurrentPage;
            // First throws if no tab is of type TPage.
            tabs.CurrentPage = tabs.Children.First(x => x is TPage);
        }
    }
}
