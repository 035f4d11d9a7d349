/*
 * Shows a chapter's synthesis as HTML and lets the user classify the chapter as mastered or to
 * work. InitializeAsync stores the chapter id and loads the synthesis, taking the page title from
 * its chapter. AddBookmark needs a network connection and saves a manual bookmark for that id. On
 * success it sends "IsBookmarksUpdated" and returns to the previous page.
 */
using System;
using System.Threading.Tasks;
using Garlarel.Mobile.Helpers;
using Garlarel.Mobile.Resx;
using Garlarel.SDK.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Garlarel.Mobile.ViewModels
{
    public class SynthesisViewModel : BaseViewModel
    {
        private int _chapterId;
        private string _htmlSource;

        public string HtmlSource
        {
            get => _htmlSource;
            set
            {
                _htmlSource = value;
                OnPropertyChanged(nameof(HtmlSource));
            }
        }

        public Command AddMasteredBookmarkCommand { get; }
        public Command AddToWorkBookmarkCommand { get; }

        public SynthesisViewModel() : base(AppResources.title_syntheses)
        {
            AddMasteredBookmarkCommand = new Command(async () => await AddBookmark(BookmarkLevel.BookmarkLevelMastered));
            AddToWorkBookmarkCommand = new Command(async () => await AddBookmark(BookmarkLevel.BookmarkLevelToWork));
        }

        /// <summary>
        /// Parameter: the chapter id.
        /// </summary>
        public override async Task InitializeAsync(params object[] parameters)
        {
            // Kept for AddBookmark, so the bookmark commands need InitializeAsync to have run
            // first.
            _chapterId = (int)parameters[0];
            IsBusy = true;
            try
            {
                var synthesis = await DataService.GetSynthesisByChapterAsync(_chapterId);
                if (synthesis != null)
                {
                    // Falls back to the base title when the synthesis has no chapter or the
                    // chapter has no title.
                    Title = synthesis.Chapter?.Title ?? Title;
                    HtmlSource = synthesis.Content;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs on success, on a missing synthesis and after a swallowed error; in the last
                // two cases HtmlSource stays unset.
                IsBusy = false;
            }
        }

        private async Task AddBookmark(BookmarkLevel level)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.None)
            {
                await Helper.DisplayAlert("Pas d'internet", "Tu dois être connecté pour classer ce chapitre.");
                return;
            }

            try
            {
                // A false result or an exception keeps the user on the page without any message.
                if (await DataService.AddBookmark(new BookmarksDto { ChapterId = _chapterId, LevelId = level, SourceId = BookmarkSource.BookmarkSourceManual }))
                {
                    MessagingCenter.Send(this, "IsBookmarksUpdated");
                    await NavigationService.NavigateBackAsync();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
