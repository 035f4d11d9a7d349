/*
 * Backs the exercises screen. On appearing, it fetches the user profile, reloads the per-chapter
 * results only when they are stale, and on a first visit offers to start a session on the first
 * chapter. Chapters are sorted by id, and for non-premium profiles the limited ones get a lock
 * picture. Opening a chapter checks premium status and the chapter's IsLimited flag, then either
 * navigates to the simulator or offers the payment plans. A message from PaymentPlansViewModel
 * reloads both the profile and the chapters.
 */
using Garlarel.Mobile.Helpers;
using Garlarel.Mobile.Resx;
using Garlarel.Mobile.Services;
using Garlarel.SDK.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Garlarel.Mobile.ViewModels
{
    public class ExercicesViewModel : BaseViewModel
    {
        private readonly ISimulatorService _simulatorService;
        private readonly IUserService _userService;
        /// <summary>
        /// Time of the last chapter load done while online. It stays null until then, which forces
        /// a reload.
        /// </summary>
        private DateTime? _lastRefresh;

        public ObservableCollection<ChapterResultDto> ChapterResults { get; set; }
        public Command OpenSimulatorCommand { get; set; }
        public Command OpenPrioritiesGameCommand { get; set; }
        public Command OpenDistancesTrainingGameCommand { get; set; }

        private UserProfile _profile;
        public UserProfile Profile
        {
            get => _profile;
            set
            {
                // Unlike the other properties, Profile skips notification when the same reference
                // is assigned again.
                if (_profile == value)
                    return;

                _profile = value;
                OnPropertyChanged(nameof(Profile));
            }
        }

        private int _prioritiesScore;
        public int PrioritiesScore
        {
            get => _prioritiesScore;
            set
            {
                _prioritiesScore = value;
                OnPropertyChanged(nameof(PrioritiesScore));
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

        public ExercicesViewModel() : base(AppResources.title_succeed)
        {
            _simulatorService = DependencyService.Get<ISimulatorService>();
            _userService = DependencyService.Get<IUserService>();
            ChapterResults = new ObservableCollection<ChapterResultDto>();

            OpenSimulatorCommand = new Command<ChapterResultDto>(async (chapter) =>
                await OpenSimulator(chapter));

            OpenPrioritiesGameCommand = new Command(async () =>
                await OpenPrioritiesGames());

            OpenDistancesTrainingGameCommand = new Command(async () =>
                await OpenDistancesTrainingGame());

            // Reloads the profile and chapters whenever PaymentPlansViewModel sends this message,
            // so chapter locks follow the updated profile.
            MessagingCenter.Subscribe<PaymentPlansViewModel>(this, "IsUserProfileUpdated", async (sender) =>
            {
                await OnRefreshUserProfile();
            });
        }

        public override async Task OnAppearing()
        {
            try
            {
                // The profile is fetched before LoadChapterResults because the lock decision reads
                // Profile.IsPremium. Any exception here ends the method and resets IsBusy.
                Profile = await DataService.GetUserProfileAsync(false);
                if (IsRefreshNeeded())
                {
                    await LoadChapterResults();
                }
                // The intro is offered only when at least one chapter has loaded. The flag is set
                // after the user answers, so with an empty list it is tried again on the next
                // appearance.
                if (!Mobile.Helpers.Settings.HasDismissedExercicesIntroMessage)
                {
                    var chapter = ChapterResults.FirstOrDefault();
                    if (chapter != null)
                    {
                        var displayFirstSimulator = await Application.Current.MainPage.DisplayAlert("Le mode Exercices", $"Dans ce mode, les questions sont réparties par chapitres et le corrigé est donné immédiatement. Contrairement aux modes examens, tu n'es pas pénalisé pour les fautes graves.{Environment.NewLine}{Environment.NewLine}C'est un moyen sympa et ultra efficace d'apprendre le code de la route tout en ayant une vision très claire de ton avancement.{Environment.NewLine}{Environment.NewLine}On essaye une session ?", "C'est parti !", "Pas maintenant");

                        if (displayFirstSimulator)
                        {
                            await OpenSimulator(chapter);
                        }
                        Mobile.Helpers.Settings.HasDismissedExercicesIntroMessage = true;
                    }
                }
                IsOffline = Connectivity.NetworkAccess == NetworkAccess.None;
            }
            catch(Exception ex)
            {
                IsBusy = false;
            }
        }

        private async Task LoadChapterResults()
        {
            // The busy guard drops overlapping loads, for example a messaging reload arriving
            // while OnAppearing is still loading.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // The list is cleared before the fetch, so a failing fetch leaves it empty, and
                // the error goes no further than this method.
                ChapterResults.Clear();
                var results = from chapter in await DataService.GetChapterResultsAsync()
                              orderby chapter.ChapterId
                              select chapter;

                foreach (var chapter in results)
                {
                    // The lock only changes the picture. OpenSimulator decides access separately,
                    // using the settings premium flag and the chapter list.
                    if(chapter.IsLimited && !Profile.IsPremium)
                    {
                        chapter.ChapterPicture = "app_locked";
                    }
                    ChapterResults.Add(chapter);
                }

                PrioritiesScore = Mobile.Helpers.Settings.BestPrioritiesGameScore;
                // The refresh time is stamped only when online, so data loaded offline is reloaded
                // at the next appearance.
                if (Connectivity.NetworkAccess != NetworkAccess.None)
                {
                    _lastRefresh = DateTime.Now;
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task OnRefreshUserProfile()
        {
            Profile = await DataService.GetUserProfileAsync(false);
            await LoadChapterResults();
        }

        /// <summary>
        /// Premium users go straight to the simulator. Everyone else has the chapter's IsLimited
        /// flag looked up by ChapterId in the full chapter list, and limited chapters lead to the
        /// payment-plans prompt. Exceptions end the method without a message.
        /// </summary>
        private async Task OpenSimulator(ChapterResultDto chapterResult)
        {
            try
            {
                bool simulate = false;
                if (Mobile.Helpers.Settings.IsPremiumUser)
                {
                    simulate = true;
                }
                else
                {
                    var chapters = await DataService.GetChaptersAsync();
                    var currentChapter = chapters.Where(x => x.Id == chapterResult.ChapterId).FirstOrDefault();
                    simulate = !currentChapter.IsLimited;
                }
                if (simulate)
                {
                    await NavigationService.NavigateToAsync<SimulatorViewModel>(SimulatorTypeDto.Exercice, chapterResult.ChapterId);
                }
                else
                {
                    bool goPremiumConfirmation = await Application.Current.MainPage.DisplayAlert("Passer premium ?", "Impossible d'améliorer ce chapitre en version gratuite.", "Voir les offres", "Pas maintenant");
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
            catch (Exception ex)
            {
            }
        }

        private async Task OpenPrioritiesGames() => await NavigationService.NavigateToAsync<SimulatorViewModel>(SimulatorTypeDto.Priorities);

        private async Task OpenDistancesTrainingGame() => await NavigationService.NavigateToAsync<DistancesTrainingViewModel>();

        /// <summary>
        /// Reload when nothing has been loaded yet, when five minutes have passed (after a 10:00
        /// load, from 10:05 on), or when a simulator session finished after the last load, such as
        /// one at 10:02. A null LastFinishDate compares as false.
        /// </summary>
        private bool IsRefreshNeeded()
        {
            if (_lastRefresh == null)
                return true;

            if (_lastRefresh.Value.AddMinutes(5) <= DateTime.Now)
                return true;

            var lastSimulatorDate = _simulatorService.LastFinishDate;

            return (lastSimulatorDate > _lastRefresh);
        }
    }
}
