/*
 * Shows the exam history for the current licence. Each OnAppearing reloads the results list,
 * newest first, and when any exist fills the count, the average score over the licence's question
 * count and a color telling whether that average passes. The two commands open the payment plans
 * or start an exam simulator for the stored licence id.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Garlarel.Mobile.Helpers;
using Garlarel.Mobile.Models;
using Garlarel.Mobile.Resx;
using Garlarel.SDK.Models;
using Xamarin.Forms;

namespace Garlarel.Mobile.ViewModels
{
    public class ExamDetailsViewModel : BaseViewModel
    {
        public ObservableCollection<SimpleListElement> ExamResults { get; } = new ObservableCollection<SimpleListElement>();

        private bool _hasHistory;
        /// <summary>
        /// Setting this also notifies HasNoHistory, which is derived from it.
        /// </summary>
        public bool HasHistory
        {
            get => _hasHistory;
            set
            {
                _hasHistory = value;
                OnPropertyChanged(nameof(HasHistory));
                OnPropertyChanged(nameof(HasNoHistory));
            }
        }

        public bool HasNoHistory => !HasHistory;

        private bool _isPremiumUser;
        public bool IsPremiumUser
        {
            get => _isPremiumUser;
            set
            {
                _isPremiumUser = value;
                OnPropertyChanged(nameof(IsPremiumUser));
            }
        }

        private Color _averageColor;
        public Color AverageColor
        {
            get => _averageColor;
            set
            {
                _averageColor = value;
                OnPropertyChanged(nameof(AverageColor));
            }
        }

        private string _averageMessage;
        public string AverageMessage
        {
            get => _averageMessage;
            set
            {
                _averageMessage = value;
                OnPropertyChanged(nameof(AverageMessage));
            }
        }

        private string _countMessage;
        public string CountMessage
        {
            get => _countMessage;
            set
            {
                _countMessage = value;
                OnPropertyChanged(nameof(CountMessage));
            }
        }

        public Command OpenPayementsCommand { get; }
        public Command OpenSimulatorCommand { get; }

        public ExamDetailsViewModel() : base(AppResources.title_examsimulator)
        {
            OpenPayementsCommand = new Command(async () => await NavigationService.NavigateToAsync<PaymentPlansViewModel>());
            OpenSimulatorCommand = new Command(async () => await NavigationService.NavigateToAsync<SimulatorViewModel>(SimulatorTypeDto.Examen, Settings.UserLicenceId));
        }

        public override async Task OnAppearing()
        {
            // A load already running makes a second call return at once.
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                IsPremiumUser = Settings.IsPremiumUser;
                var history = await DataService.GetExamsHistoryAsync();
                var licence = await DataService.GetCurrentLicenceCategoryAsync();
                // Cleared before refilling, so rows never double across appearances.
                ExamResults.Clear();
                // A null history or result list gives an empty list, and HasHistory turns false.
                foreach (var result in history?.Results?.OrderByDescending(x => x.EndDate) ?? Enumerable.Empty<SimulatorResultDto>())
                    ExamResults.Add(new SimpleListElement(result.EndDate.ToString("dd/MM/yyyy HH:mm"), $"{result.Score}/{result.NbrOfQuestions}", result.IsASuccess ? "simulator_success" : "simulator_failed"));
                HasHistory = ExamResults.Count > 0;
                if (HasHistory)
                {
                    // The count comes from the history object, not from the number of rows.
                    CountMessage = history.Count.ToString();
                    // The cast truncates: an average of 32.8 with 40 questions reads 32/40.
                    AverageMessage = $"{(int)history.AverageScore}/{licence.NbrQuestions}";
                    // The pass color needs the average at least NbrToSucceed: 35 against 35
                    // passes, 34.9 does not.
                    AverageColor = history.AverageScore >= licence.NbrToSucceed ? Color.FromHex("#1ABC9C") : Color.FromHex("#E17055");
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Exceptions are dropped by the empty catch and IsBusy is reset here either way,
                // so a failed load leaves whatever rows were already filled.
                IsBusy = false;
            }
        }
    }
}
