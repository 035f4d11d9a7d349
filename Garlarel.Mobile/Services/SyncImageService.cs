/*
 * Warms the image cache with every question picture already saved by the data sync. FullSyncAsync
 * uses the same gating as the data sync but tracks its own LastPreload time, then preloads the
 * standard and ultimate question lists' image URLs in batches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FFImageLoading;
using FFImageLoading.Work;
using Xamarin.Forms;
using Garlarel.Mobile.Helpers;
using Garlarel.SDK.Models;

namespace Garlarel.Mobile.Services
{
    public class SyncImageService : ISyncImageService, ISyncService
    {
        private readonly IStorageService _storageService;
        public bool SyncInProgress { get; set; }

        public SyncImageService()
        {
            _storageService = DependencyService.Get<IStorageService>();
        }

        public async Task<bool> FullSyncAsync(bool forceSync = false)
        {
            bool syncFinished = false;
            if (IsAuthenticated() && NeedsSyncing(forceSync) && !SyncInProgress)
            {
                SyncInProgress = true;
                var now = DateTime.UtcNow;
                try
                {
                    await PreloadQuestionImagesAsync();
                    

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

        public Task<DateTime?> GetLastSyncAsync()
        {
            return Task.FromResult(Settings.LastPreload);
        }

        public Task SetLastSyncAsync(DateTime date)
        {
            Settings.LastPreload = date;
            return Task.FromResult(0);
        }

        /// <summary>
        /// Preload question's images in <see cref="FFImageLoading.ImageService"/> native cache.
        /// </summary>
        private async Task PreloadQuestionImagesAsync()
        {
            // Get Questions
            var questions = await _storageService.GetAsync<List<QuestionDto>>("questions");
            var ultimateQuestions = await _storageService.GetAsync<List<QuestionDto>>("questions_ultimate");

            // Nothing is preloaded when the main question list is missing, even if ultimate
            // questions exist; FullSyncAsync still records LastPreload.
            if (questions != null)
            {
            if (ultimateQuestions != null)
            {
                questions.AddRange(ultimateQuestions);
            }

            var batchIndex = 0;
            while (true)
            {
                // Batches of ten: with 25 questions, batches 0, 1 and 2 take 10, 10 and 5 URLs,
                // and batch 3 is empty and ends the loop.
                var urls = questions.Skip(batchIndex * 10).Take(10).Select(q => q.PictureUrlFull).ToList();

                if (urls.Count == 0)
                {
                    break;
                }

                // Each batch is awaited before the next starts, so at most ten downloads run at
                // once.
                await PreloadImagesAsync(urls);

                batchIndex++;
            }
            }
        }

        /// <summary>
        /// Preload images contained in urls list.
        /// </summary>
        private async Task PreloadImagesAsync(List<string> urls)
        {
            try
            {
                var tasks = new List<Task>();
                foreach (var url in urls)
                {
                    // Cached for 365 days; all downloads in the batch start before any is awaited.
                    tasks.Add(ImageService.Instance
                        .LoadUrl(url, TimeSpan.FromDays(365))
                        .PreloadAsync());
                }

                // If any load fails, the exception is ignored, so one bad URL never stops later
                // batches or fails the sync.
                await Task.WhenAll(tasks);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        private bool IsAuthenticated()
        {
            return !String.IsNullOrEmpty(Helpers.Settings.AccessToken);
        }

        private bool NeedsSyncing(bool forceSync)
        {
            if (forceSync)
                return true;

            // Tracked apart from LastSync, so images can be preloaded again without refetching
            // data.
            return !Helpers.Settings.LastPreload.HasValue;
        }
    }
}
