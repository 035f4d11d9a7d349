/*
 * Loads chapters from the data service into a bound collection and sends a tapped chapter either
 * to the exercise simulator or to the payment plans. Premium status from Settings is captured at
 * each load, and limited chapters get a locked picture for non-premium users. When the page
 * appears, the list reloads if it is empty or if premium status has changed since the last load.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Garlarel.SDK.Models;
using Xamarin.Forms;
using Garlarel.Mobile.Resx;
using Garlarel.Mobile.Helpers;

namespace Garlarel.Mobile.ViewModels
{
    public class ChaptersListViewModel : BaseViewModel
    {
        public ObservableCollection<ChapterDto> Chapters { get; set; }
        public Command LoadChaptersCommand { get; set; }
        public Command OpenSimulatorCommand { get; set; }

        bool _isPremium = false;
        public ChaptersListViewModel() : base(AppResources.title_chapterslist)
        {
            Chapters = new ObservableCollection<ChapterDto>();
            LoadChaptersCommand = new Command(async () => await ExecuteLoadChaptersCommand());
            OpenSimulatorCommand = new Command<ChapterDto>(async (chapter) => await OpenSimulator(chapter));
        }

        public async override Task OnAppearing()
        {
            if (Chapters.Count == 0 || _isPremium != Garlarel.Mobile.Helpers.Settings.IsPremiumUser)
                await ExecuteLoadChaptersCommand();
        }

        async Task ExecuteLoadChaptersCommand()
        {
            // The busy guard keeps the command and OnAppearing from running two loads at once that
            // would interleave Clear and Add.
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                Chapters.Clear();
                _isPremium = Garlarel.Mobile.Helpers.Settings.IsPremiumUser;
                var chapters = await DataService.GetChaptersAsync();
                foreach (var chapter in chapters)
                {
                    if (chapter.IsLimited == true && _isPremium == false)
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

        async Task OpenSimulator(ChapterDto chapter)
        {
            // Premium status is read fresh here rather than from _isPremium, so access follows the
            // current setting even before the list reloads.
            if (chapter.IsLimited == false || Garlarel.Mobile.Helpers.Settings.IsPremiumUser)
                await NavigationService.NavigateToAsync<SimulatorViewModel>(SimulatorTypeDto.Exercice, chapter.Id);
            else
                await NavigationService.NavigateToAsync<PaymentPlansViewModel>();
        }
    }
}
