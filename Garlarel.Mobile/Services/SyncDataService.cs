/*
 * Copies the user's server data into local storage and uploads stored simulator logs.
 * FullSyncAsync runs a fixed sequence of fetch-and-save steps, each writing one storage key, and
 * records the sync time only when all of them finish. The shared SyncInProgress flag keeps a
 * second full sync from starting while one runs, and an access token in Settings is required
 * before anything is sent.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Garlarel.Mobile.Helpers;
using Garlarel.Mobile.Interfaces;
using Garlarel.SDK;
using Garlarel.SDK.Models;

namespace Garlarel.Mobile.Services
{
    public class SyncDataService : Implementations.ServiceBase, ISyncDataService, ISyncService
    {
        private readonly IStorageService _storageService;
        private readonly ILocalize _localizeService;

        public bool SyncInProgress { get; set; }

        public SyncDataService() : base()
        {
            _storageService = DependencyService.Get<IStorageService>();
            _localizeService = DependencyService.Get<ILocalize>();
        }

        /// <summary>
        /// Runs only when a token exists, the sync is forced or has never completed, and no sync is
        /// in progress. Returns true only if every step succeeded; any exception gives false and
        /// leaves LastSync unset or unchanged, so the next call retries.
        /// </summary>
        public async Task<bool> FullSyncAsync(bool forceSync = false)
    {
        bool syncFinished = false;
        if (IsAuthenticated() && NeedsSyncing(forceSync) && !SyncInProgress)
        {
            SyncInProgress = true;
            // Captured before the steps run, so the recorded time precedes every fetch.
            var now = DateTime.UtcNow;
            try
            {
                // Sync data
                await SyncChaptersAsync();
                await SyncUserProfileAsync();
                await SyncBookmarksAsync();
                await SyncChapterResultsAsync();
                await SyncSynthesesAsync();
                await SyncPrioritiesAsync();
                await SyncUltimateQuestionsAsync();
                await SyncPaymentPlansAsync();
                await SetLastSyncAsync(now);
                syncFinished = true;
            }
            catch
            {
            syncFinished = false;
            }
            finally
            {
                SyncInProgress = false;
            }
        }

        return syncFinished;
    }    

        /// <summary>
        /// Uploads logs one at a time and rewrites the stored list after each, so if an upload
        /// throws, only logs not yet sent remain stored. Errors are swallowed.
        /// </summary>
        public async Task SyncSimulatorLogsAsync()
        {
            if (IsAuthenticated())
            {
                SyncInProgress = true;
                try
                {
                    // Sync data
                    var simulatorLogsDto = await _storageService.GetAsync<System.Collections.Generic.List<SimulatorLogDto>>("simulator_logs");
                    if (simulatorLogsDto != null)
                    {
                        // Enumerates a copy because removing from the list while iterating it
                        // would throw.
                        foreach(var sim in simulatorLogsDto.ToList()) 
                        {
                            await Client.AddSimulatorLog(sim);
                            simulatorLogsDto.Remove(sim);
                            await _storageService.SaveAsync("simulator_logs", simulatorLogsDto);
                        }
                        await _storageService.RemoveAsync("simulator_logs");
                    }                    
                }
                catch
                {
                }
                finally
                {
                    SyncInProgress = false;
                }
            }
        }

        public Task<DateTime?> GetLastSyncAsync()
        {
            return Task.FromResult(Settings.LastSync);
        }

        public Task SetLastSyncAsync(DateTime date)
        {
            Settings.LastSync = date;
            return Task.FromResult(0);
        }

        private async Task SyncChaptersAsync()
    {
        // Get chapters with questions 
        var chaptersDto = await Client.GetChaptersWithQuestions(Settings.UserLicenceId);
        if (chaptersDto != null)
        {
            // ToList forces the flattening now, before the next line nulls each chapter's
            // Questions; a lazy query would read the nulled lists. Duplicates are removed by
            // QuestionDto equality.
            var questions = chaptersDto.SelectMany(c => c.Questions)
                                       .Distinct()
                                       .ToList();

            // Chapters are stored without their questions, which live under their own key.
            chaptersDto.ForEach(c => c.Questions = null);

            await _storageService.SaveAsync("chapters", chaptersDto);
            await _storageService.SaveAsync("questions", questions);
        }
    }

    private async Task SyncPrioritiesAsync()
    {
        // Get Priorities Questions
        var priorities = await Client.GetPrioritiesQuestions();
        // Saved as returned, with no null check, unlike chapters and syntheses.
        await _storageService.SaveAsync("priorities", priorities);
    }

    private async Task SyncUltimateQuestionsAsync()
    {
        // Get Ultimate Questions
        var questions = await Client.GetUltimateQuestions(Settings.UserLicenceId);
        await _storageService.SaveAsync("questions_ultimate", questions);
    }

    private async Task SyncUserProfileAsync()
    {
        var profile = await Client.GetUserProfile();
        await _storageService.SaveAsync("profile", profile);
    }

    private async Task SyncBookmarksAsync()
    {
        // Get Bookmarks
        var bookmarks = await Client.GetBookmarks(Settings.UserLicenceId);
        await _storageService.SaveAsync("bookmarks", bookmarks);
    }

    private async Task SyncChapterResultsAsync()
    {
        // Get Chapter Results
        var chapterResults = await Client.GetChapterResults();
        await _storageService.SaveAsync("chapter_results", chapterResults);
    }

    private async Task SyncSynthesesAsync()
    {
        // To Sync Syntheses => get chapters list from storage and call rest for each item
        var chaptersDto = await _storageService.GetAsync<System.Collections.Generic.List<ChapterDto>>("chapters");
        if(chaptersDto != null) 
        {
            var syntheses = new System.Collections.Generic.List<SynthesisDto>();
            foreach (var chapter in chaptersDto)
            {
                // One request per chapter, awaited in turn, so the list keeps chapter order.
                var synthesis = await Client.GetSynthesisByChapter(chapter.Id);
                syntheses.Add(synthesis);
            }

            await _storageService.SaveAsync("syntheses", syntheses);
        }
    }

    private async Task SyncPaymentPlansAsync()
    {
        // Get Payment Plans
        var plans = await Client.GetPaymentPlans();
        await _storageService.SaveAsync("payment_plans", plans);
    }

    private bool IsAuthenticated()
    {
        return !string.IsNullOrEmpty(Helpers.Settings.AccessToken);
    }

    /// <summary>
    /// After one successful run, unforced calls skip until LastSync is cleared, as LogoutAsync
    /// does.
    /// </summary>
    private bool NeedsSyncing(bool forceSync)
    {
        if (forceSync)
            return true;

        return !Helpers.Settings.LastSync.HasValue;
    }
}
}
