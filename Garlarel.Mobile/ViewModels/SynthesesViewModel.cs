/*
 * Keeps a bookmark list, one entry per chapter, in step with the data service and exposes whether
 * it is empty through the paired HasBookmarks and HasNoBookmarks flags. A load runs on
 * initialization, on pull-to-refresh and whenever a SynthesisViewModel sends the
 * "IsBookmarksUpdated" message. Each load merges fetched bookmarks into the existing collection by
 * chapter id instead of clearing it, adding, replacing or removing entries by their level.
 * Selecting a chapter opens the chapter list; tapping a bookmark opens that chapter's synthesis.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Garlarel.Mobile.Helpers;
using Garlarel.Mobile.Resx;
using Garlarel.Mobile.Views;
using Garlarel.SDK.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Linq;

namespace Garlarel.Mobile.ViewModels
{
    public class SynthesesViewModel : BaseViewModel
    {
        bool _isRefreshing;

        public ObservableCollection<BookmarksDto> Bookmarks { get; set; }

        bool _hasBookmarks, _hasNoBookmarks;
        public ICommand LoadBookmarksCommand { get; set; }
        public ICommand SelectChapterCommand { get; set; }
        public ICommand OpenBookmarkCommand { get; set; }

        /// <summary>
        /// Shows the refresh indicator around the load; if a load is already running, the busy
        /// guard returns at once and the indicator turns off immediately.
        /// </summary>
        public ICommand RefreshCommand => new Command( async () =>
        {
            IsRefreshing = true;
            await ExecuteLoadBookmarksCommand();
            IsRefreshing = false;
        });

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        public bool HasBookmarks
        {
            get => _hasBookmarks;
            set
            {
                _hasBookmarks = value;
                // Setting HasBookmarks also sets its negation, so views can bind to either flag
                // and see opposite values.
                HasNoBookmarks = !value;
                OnPropertyChanged(nameof(HasBookmarks));
            }
        }

        public bool HasNoBookmarks
        {
            get => _hasNoBookmarks;
            set
            {
                _hasNoBookmarks = value;
                OnPropertyChanged(nameof(HasNoBookmarks));
            }
        }

        public SynthesesViewModel() : base(AppResources.title_syntheses)
        {
            Bookmarks = new ObservableCollection<BookmarksDto>();

            LoadBookmarksCommand = new Command(async () => await ExecuteLoadBookmarksCommand());

            SelectChapterCommand = new Command(async () => await SelectChapter());

            OpenBookmarkCommand =
                new Command<BookmarksDto>( async (BookmarksDto bookmark) => await OpenBookmark(bookmark));

            // Subscribes this instance to the message from SynthesisViewModel, so a bookmark
            // change made on the synthesis page reloads this list.
            MessagingCenter.Subscribe<SynthesisViewModel>(this, "IsBookmarksUpdated", async (sender) =>
            {
                await ExecuteLoadBookmarksCommand();
            });
        }

        public override async Task InitializeAsync(params object[] parameters)
        {         
            await ExecuteLoadBookmarksCommand();
        }

        async Task ExecuteLoadBookmarksCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            try
            {
                var bookmarks = await DataService.GetBookmarksAsync();

                foreach (var bookmark in bookmarks)
                {
                    // Matches on ChapterId; because entries are added only when no match exists,
                    // this method keeps at most one entry per chapter.
                    var inList = Bookmarks?.Where(x => x.ChapterId == bookmark.ChapterId)?.FirstOrDefault();
                    // Cases: an unmatched bookmark with a level other than None is added; a None
                    // level removes the matched entry, or changes nothing when none matched;
                    // otherwise the matched entry is replaced at its index, so its position is
                    // kept.
                    if (inList == null && bookmark.LevelId != BookmarkLevel.None)
                    {
                        Bookmarks.Add(bookmark);
                    }
                    else if (bookmark.LevelId == BookmarkLevel.None)
                    {
                        Bookmarks.Remove(inList);
                    }
                    else
                    {
                        var index = Bookmarks.IndexOf(inList);
                        Bookmarks[index] = bookmark;
                    }
                }
                // Evaluated after the merge, so removing the last bookmark sets HasBookmarks false
                // and HasNoBookmarks true.
                HasBookmarks = Bookmarks?.Count() != 0;
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        async Task SelectChapter()
        {
            await NavigationService.NavigateToAsync<SynthesesListViewModel>();
        }

        async Task OpenBookmark(BookmarksDto selectedBookmark)
        {
            // Passes the chapter id, the same navigation parameter SynthesesListViewModel uses
            // when opening a chapter.
            await NavigationService.NavigateToAsync<SynthesisViewModel>(selectedBookmark.ChapterId);
        }

    }
}
