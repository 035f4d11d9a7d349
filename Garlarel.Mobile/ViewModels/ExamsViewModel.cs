/*
 * Drives the exam hub screen. Each time the page appears, it asks the data service for the
 * smart-exam unlock percentage, the exam history and the current licence thresholds. It turns
 * these into bindable flags, progress values, messages and color strings for the view. The two
 * loaders run in a fixed order because the ultimate-test block color reads the smart-exam flag set
 * just before it. Three commands open exam details, the smart exam or the ultimate test. The last
 * two need a connection, as recorded in IsOffline at the last appearance, and a premium account;
 * otherwise they show an alert or offer the payment plans page.
 */
using Garlarel.SDK.Models;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Garlarel.Mobile.ViewModels
{
    /// <summary>
    /// Every setter raises OnPropertyChanged even when the value is unchanged, so each reload in
    /// OnAppearing refreshes all bound controls.
    /// </summary>
    public class ExamsViewModel : BaseViewModel
    {
        private bool _isSmartExamAvailable;
        public bool IsSmartExamAvailable
        {
            get => _isSmartExamAvailable;
            set
            {
                _isSmartExamAvailable = value;
                OnPropertyChanged(nameof(IsSmartExamAvailable));
            }
        }

        /// <summary>
        /// Comes straight from the data service. A value of 100 or more unlocks the smart exam; for
        /// example, 73 leaves it locked and drawn in the first progress color.
        /// </summary>
        private int _smartExamAvailabilityPercentage;
        public int SmartExamAvailabilityPercentage
        {
            get => _smartExamAvailabilityPercentage;
            set
            {
                _smartExamAvailabilityPercentage = value;
                OnPropertyChanged(nameof(SmartExamAvailabilityPercentage));
            }
        }

        private string _smartExamAvailabilityColor;
        public string SmartExamAvailabilityColor
        {
            get => _smartExamAvailabilityColor;
            set
            {
                _smartExamAvailabilityColor = value;
                OnPropertyChanged(nameof(SmartExamAvailabilityColor));
            }
        }
        private bool _isUltimateExamAvailable;
        public bool IsUltimateExamAvailable
        {
            get => _isUltimateExamAvailable;
            set
            {
                _isUltimateExamAvailable = value;
                OnPropertyChanged(nameof(IsUltimateExamAvailable));
            }
        }
        private bool _isUltimateExamVisible;
        public bool IsUltimateExamVisible
        {
            get => _isUltimateExamVisible;
            set
            {
                _isUltimateExamVisible = value;
                OnPropertyChanged(nameof(IsUltimateExamVisible));
            }
        }

        /// <summary>
        /// Numerator of the ultimate-test progress bar, read against UltimateExamAvailabilityMax.
        /// Depending on the stage, it holds either the number of exams taken or the truncated
        /// average score.
        /// </summary>
        private int _ultimateExamAvailabilityScore;
        public int UltimateExamAvailabilityScore
        {
            get => _ultimateExamAvailabilityScore;
            set
            {
                _ultimateExamAvailabilityScore = value;
                OnPropertyChanged(nameof(UltimateExamAvailabilityScore));
            }
        }

        private int _ultimateExamAvailabilityMax;
        public int UltimateExamAvailabilityMax
        {
            get => _ultimateExamAvailabilityMax;
            set
            {
                _ultimateExamAvailabilityMax = value;
                OnPropertyChanged(nameof(UltimateExamAvailabilityMax));
            }
        }

        private string _ultimateExamAvailabilityMessage;
        public string UltimateExamAvailabilityMessage
        {
            get => _ultimateExamAvailabilityMessage;
            set
            {
                _ultimateExamAvailabilityMessage = value;
                OnPropertyChanged(nameof(UltimateExamAvailabilityMessage));
            }
        }

        /// <summary>
        /// Text shown beside the bar, such as 7/10 in stage one or 30/50 in stage two.
        /// </summary>
        private string _ultimateExamAvailabilityScoreMessage;
        public string UltimateExamAvailabilityScoreMessage
        {
            get => _ultimateExamAvailabilityScoreMessage;
            set
            {
                _ultimateExamAvailabilityScoreMessage = value;
                OnPropertyChanged(nameof(UltimateExamAvailabilityScoreMessage));
            }
        }

        /// <summary>
        /// These three color properties only ever receive the constants declared below, chosen in
        /// ExecuteLoadUltimateExam.
        /// </summary>
        private string _ultimateExamBlocColor;
        public string UltimateExamBlocColor
        {
            get => _ultimateExamBlocColor;
            set
            {
                _ultimateExamBlocColor = value;
                OnPropertyChanged(nameof(UltimateExamBlocColor));
            }
        }

        private string _ultimateExamProgressColor;
        public string UltimateExamProgressColor
        {
            get => _ultimateExamProgressColor;
            set
            {
                _ultimateExamProgressColor = value;
                OnPropertyChanged(nameof(UltimateExamProgressColor));
            }
        }

        private string _ultimateExamTrackColor;
        public string UltimateExamTrackColor
        {
            get => _ultimateExamTrackColor;
            set
            {
                _ultimateExamTrackColor = value;
                OnPropertyChanged(nameof(UltimateExamTrackColor));
            }
        }

        /// <summary>
        /// Sampled from Connectivity at the end of OnAppearing. The start commands read this
        /// snapshot instead of querying the network again, so it stays false until the first
        /// appearance finishes.
        /// </summary>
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

        public ICommand StartExamCommand { get; set; }
        public ICommand StartSmartExamCommand { get; set; }
        public ICommand StartUltimateExamCommand { get; set; }
        public ICommand StartExercicesCommand { get; set; }
        public ICommand StartPrioritiesGameCommand { get; set; }
        public ICommand OpenDistancesPageCommand { get; set; }

        /// <summary>
        /// Colors are passed to the view as strings. Each Light value is the track drawn behind the
        /// matching progress color.
        /// </summary>
        private const string _colorStandart = "LightGray";
        private const string _colorProgress1 = "#f1c40f";
        private const string _colorProgress1Light = "#F5EDD2";
        private const string _colorProgress2 = "#9b59b6";
        private const string _colorProgress2Light = "#FFE8FF";

        /// <summary>
        /// Only the three exam commands are assigned here. Each runs its handler in an async
        /// lambda, so Execute returns before the handler completes.
        /// </summary>
        public ExamsViewModel() : base(string.Empty)
        {
            StartExamCommand = new Command(async () =>
                await StartExam());

            StartSmartExamCommand = new Command(async () => await StartSmartExam());

            StartUltimateExamCommand = new Command(async () => await StartUltimateExam());
        }

        public async override Task OnAppearing()
        {
            // The smart exam must load first because ExecuteLoadUltimateExam reads
            // IsSmartExamAvailable to pick the block color.
            await ExecuteLoadSmartExam();
            await ExecuteLoadUltimateExam();
            // The intro alert is shown until dismissed once; the settings flag is written only
            // after the user closes the alert.
            if (!Mobile.Helpers.Settings.HasDismissedExamsIntroMessage)
            {
                await Application.Current.MainPage.DisplayAlert("Le mode Examen", $"Dans ce mode, nous simulons les conditions de l'examen réel avec en plus un corrigé complet en fin de session. Mieux vaut donc t'entrainer d'abord avec les exercices.{Environment.NewLine}{Environment.NewLine}Tu débloques des examens de plus en plus puissants au fur et à mesure de ton avancement. C'est la méthode Drivora, infaillible pour te faire réussir !", "J'ai compris");
                Mobile.Helpers.Settings.HasDismissedExamsIntroMessage = true;
            }
            IsOffline = Connectivity.NetworkAccess == NetworkAccess.None;
        }

        /// <summary>
        /// Sets the availability flag and its color from a single percentage fetched from the data
        /// service.
        /// </summary>
        private async Task ExecuteLoadSmartExam()
        {
            SmartExamAvailabilityPercentage = await DataService.GetSmartExamAvailabilityPercentageAsync();
            // The threshold is inclusive: 100 unlocks and uses the standard color, while 99 stays
            // locked in the first progress color.
            if (SmartExamAvailabilityPercentage >= 100)
            {
                IsSmartExamAvailable = true;
                SmartExamAvailabilityColor = _colorStandart;
            }
            else
            {
                IsSmartExamAvailable = false;
                SmartExamAvailabilityColor = _colorProgress1;
            }
        }

        private async Task ExecuteLoadUltimateExam()
        {
            // Only a stored licence id found in the one-element set {2} shows the ultimate test.
            // For any other id, the test is hidden and the other ultimate properties keep whatever
            // values they last had.
            if (new int[] { 2 }.Contains(Mobile.Helpers.Settings.UserLicenceId))
            {
                IsUltimateExamVisible = true;
                // History and licence are fetched one after the other. The licence supplies the
                // pass mark (NbrToSucceed) and the question count (NbrQuestions) used in the
                // messages.
                var examHistory = await DataService.GetExamsHistoryAsync();
                var licence = await DataService.GetCurrentLicenceCategoryAsync();

                // Stage one defaults, assigned before any branching: the bar counts exams taken
                // toward 10. For example, 7 exams gives Score 7, Max 10 and the text 7/10, all in
                // the first progress colors.
                UltimateExamAvailabilityMax = 10;
                UltimateExamAvailabilityScore = examHistory.Count;
                UltimateExamAvailabilityScoreMessage = $"{examHistory.Count}/{UltimateExamAvailabilityMax}";
                UltimateExamProgressColor = _colorProgress1;
                UltimateExamTrackColor = _colorProgress1Light;
                UltimateExamBlocColor = _colorProgress1;
                UltimateExamAvailabilityMessage = $"Disponible avec 10 examens réalisés et une moyenne de {licence.NbrToSucceed}/{licence.NbrQuestions}.";
                // Ten or more exams moves to stage two, where the average score against the pass
                // mark decides availability.
                if (UltimateExamAvailabilityScore >= 10)
                {
                    // Stage two while the average is below the pass mark. For example, 12 exams
                    // averaging 30.6 with a pass mark of 41 out of 50 gives Max 41, Score 30 (the
                    // cast truncates) and the text 30/50. The bar is scaled to the pass mark,
                    // while the text uses the question count.
                    if (examHistory.AverageScore < licence.NbrToSucceed)
                    {
                        IsUltimateExamAvailable = false;
                        UltimateExamAvailabilityMessage = $"Améliore encore ta moyenne jusqu'à obtenir {licence.NbrToSucceed}/{licence.NbrQuestions}. Courage !";
                        UltimateExamAvailabilityMax = licence.NbrToSucceed;
                        UltimateExamAvailabilityScore = (int)examHistory.AverageScore;
                        UltimateExamAvailabilityScoreMessage = $"{(int)examHistory.AverageScore}/{licence.NbrQuestions}";
                        UltimateExamProgressColor = _colorProgress2;
                        UltimateExamTrackColor = _colorProgress2Light;
                        // The block takes the second progress color only when the smart exam is
                        // already unlocked, which is why the smart exam is loaded first.
                        if(IsSmartExamAvailable)
                        {
                            UltimateExamBlocColor = _colorProgress2;
                        }
                        else
                        {
                            UltimateExamBlocColor = _colorProgress1;
                        }
                    }
                    else
                    {
                        // Unlocked: only the block color changes, so the bar keeps showing the
                        // exam count out of 10 from the stage-one defaults.
                        IsUltimateExamAvailable = true;
                        UltimateExamBlocColor = _colorStandart;
                    }
                }
                else
                {
                    // Fewer than ten exams leaves the stage-one values in place and the test
                    // locked.
                    IsUltimateExamAvailable = false;
                }
            }
            else
            {
                IsUltimateExamVisible = false;
            }
        }

        /// <summary>
        /// Opens exam details with no connectivity or premium check, so this path works offline and
        /// on free accounts.
        /// </summary>
        private async Task StartExam() => await NavigationService.NavigateToAsync<ExamDetailsViewModel>();

        /// <summary>
        /// Checks run in this order: the offline alert, then the premium flag from settings, then a
        /// one-time explanation, then navigation to the simulator with the Smart type and the
        /// stored licence id.
        /// </summary>
        private async Task StartSmartExam()
        {
            if (IsOffline)
            {
                await Application.Current.MainPage.DisplayAlert("Pas d'internet", "Tu dois être connecté à internet pour démarrer un examen malin. Seul le simulateur d'examen reste disponible.", "Ok");
                return;
            }
            var isAccessAuthorized = false;
            if (Mobile.Helpers.Settings.IsPremiumUser)
            {
                isAccessAuthorized = true;
            }
            if (isAccessAuthorized)
            {
                // The flag is written before the alert is awaited, so the explanation appears only
                // on the first premium start, whatever happens after it.
                if (!Mobile.Helpers.Settings.HasAlreadyOpenSmartTest)
                {
                    Mobile.Helpers.Settings.HasAlreadyOpenSmartTest = true;
                    await Application.Current.MainPage.DisplayAlert("Ton examen malin est prêt !", $"L'examen malin analyse tes erreurs les plus courantes pour constituer un test sur mesure de 25 questions avec fautes graves.{Environment.NewLine}{Environment.NewLine}C'est un excellent moyen de t'améliorer rapidement mais ce n'est pas représentatif d'un véritable examen. Pense donc à alterner examens classiques et malins avant de tenter l'utime test !", "C'est parti");
                }
                await NavigationService.NavigateToAsync<SimulatorViewModel>(SimulatorTypeDto.Smart, Mobile.Helpers.Settings.UserLicenceId);
            }
            else
            {
                // Free users are offered the payment plans; declining leaves them on this page
                // with nothing else happening.
                bool goPremiumConfirmation = await Application.Current.MainPage.DisplayAlert("Passer premium ?", "L'examen malin n'est pas disponible en version gratuite.", "Voir les offres", "Pas maintenant");
                if (goPremiumConfirmation)
                {
                    await NavigationService.NavigateToAsync<PaymentPlansViewModel>();
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Follows the same offline and premium gates as StartSmartExam. Before the first launch,
        /// the user must also confirm in a dialog.
        /// </summary>
        private async Task StartUltimateExam()
        {
            if (IsOffline)
            {
                await Application.Current.MainPage.DisplayAlert("Pas d'internet", "Tu dois être connecté à internet pour démarrer un ultime test. Seul le simulateur d'examen reste disponible.", "Ok");
                return;
            }
            var isAccessAuthorized = false;
            if (Mobile.Helpers.Settings.IsPremiumUser)
            {
                isAccessAuthorized = true;
            }
            if (isAccessAuthorized)
            {
                var simulate = false;

                // Once the test has been opened, later starts skip the confirmation and go
                // straight to the simulator.
                if (Mobile.Helpers.Settings.HasAlreadyOpenUltimateTest)
                {
                    simulate = true;
                }
                else
                {
                    simulate = await Application.Current.MainPage.DisplayAlert("Tu y es presque !", $"L'ultime test est la meilleure manière de découvrir si tu es prêt pour réussir le théorique grâce à 50 questions que tu n'as jamais vues, dans les conditions exactes de l'examen.{Environment.NewLine}{Environment.NewLine}C'est donc l'arme ultime contre le par coeur mais c'est une dernière cartouche à ne jouer que lorsque tu as terminé complètement ton apprentissage.{Environment.NewLine}{Environment.NewLine}Que veux-tu faire ?", "C'est parti !", "Pas maintenant");
                }

                if (simulate)
                {
                    // The flag is set only when the user goes ahead, so declining shows the same
                    // prompt on the next tap.
                    Mobile.Helpers.Settings.HasAlreadyOpenUltimateTest = true;
                    await NavigationService.NavigateToAsync<SimulatorViewModel>(SimulatorTypeDto.Ultimate, Mobile.Helpers.Settings.UserLicenceId);
                }
                else
                {
                    return;
                }
            }
            else
            {
                // Non-premium users get the same payment-plans offer as for the smart exam, with a
                // different message.
                bool goPremiumConfirmation = await Application.Current.MainPage.DisplayAlert("Passer premium ?", "Le test ultime n'est pas disponible en version gratuite.", "Voir les offres", "Pas maintenant");
                if (goPremiumConfirmation)
                {
                    await NavigationService.NavigateToAsync<PaymentPlansViewModel>();
                }
                else
                {
                    return;
                }
            }
        }
    }
}
