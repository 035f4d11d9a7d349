/*
 * Builds the chapter list for the view and decides where a tapped chapter leads. Loading fetches
 * chapters from the data service and gives limited chapters the "app_locked" picture when the user
 * is not premium. Tapping a limited chapter without premium opens the payment plans; any other tap
 * opens that chapter's synthesis. OnAppearing reloads only when the list is empty or premium
 * status has changed since the last load.
 */
using Garlarel.Mobile.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Garlarel.Mobile.Resx;
using Garlarel.Mobile.Views;
using Garlarel.SDK.Models;
using Xamarin.Forms;

namespace Garlarel.Mobile.ViewModels
{
    public class SynthesesListViewModel : BaseViewModel
    {
        public ObservableCollection<ChapterDto> Chapters { get; set; }

        public Command LoadChaptersCommand { get; set; }

        public Command OpenSynthesisCommand { get; set; }

        /// <summary>
        /// Premium status captured at the last load; OnAppearing compares it with the current
        /// setting to tell whether the lock pictures are out of date.
        /// </summary>
        bool _isPremium;

        public SynthesesListViewModel() : base(AppResources.title_sytheseslist)
        {
            Chapters = new ObservableCollection<ChapterDto>();

            LoadChaptersCommand = new Command(async () => await ExecuteLoadChaptersCommand());

            OpenSynthesisCommand = new Command<ChapterDto>(async (chapter) => await OpenSynthesis(chapter));
        }

        public override async Task OnAppearing()
        {
            // Example: the list was loaded while not premium (_isPremium false), then the user
            // buys a plan so Settings.IsPremiumUser is true; the mismatch triggers a reload that
            // drops the lock pictures.
            if (Chapters.Count == 0 || _isPremium != Settings.IsPremiumUser)
            {
                await ExecuteLoadChaptersCommand();
            }    
        }

        async Task ExecuteLoadChaptersCommand()
        {
            // A load already in progress makes this call return at once, so two loads never
            // interleave Clear and Add on the same collection.
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            try
            {
                Chapters.Clear();
                // Captured before fetching, so the lock decision below and the later comparison in
                // OnAppearing use the same value.
                _isPremium = Settings.IsPremiumUser;
                var chapters = await DataService.GetChaptersAsync();
                foreach (var chapter in chapters)
                {
                    if (chapter.IsLimited && !_isPremium)
                    {
                        chapter.Picture = "app_locked";
                    }
                    Chapters.Add(chapter);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        async Task OpenSynthesis(ChapterDto chapter)
        {
            // Reads the current setting rather than _isPremium, so a user who upgraded after the
            // last load can open a limited chapter right away.
            if (!chapter.IsLimited || Settings.IsPremiumUser)
            {
                await NavigationService.NavigateToAsync<SynthesisViewModel>(chapter.Id);
            }
            else
            {
                await NavigationService.NavigateToAsync<PaymentPlansViewModel>();
            }
        }
    }
}
