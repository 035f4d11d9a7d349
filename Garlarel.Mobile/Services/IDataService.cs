/*
 * Declares the asynchronous data contract that the app reads from. It covers questions (all, by
 * chapter, priorities, smart and ultimate exams), chapters, licence categories, the user profile,
 * bookmarks, results, progress, exam history, payment plans, simulator logs and advice. It also
 * has members for clearing data and syncing.
 */
using Garlarel.Mobile.Models;
using Garlarel.SDK.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Garlarel.Mobile.Services
{
    public interface IDataService
    {
        Task<List<QuestionDto>> GetQuestionsAsync();

        Task<List<QuestionDto>> GetQuestionsByChapterAsync(int chapterId);

        Task<List<QuestionDto>> GetPrioritiesQuestionsAsync();

        Task<List<QuestionDto>> GetSmartExamQuestionsAsync();

        Task<List<QuestionDto>> GetUltimateExamQuestionsAsync();

        Task<List<ChapterDto>> GetChaptersAsync();

        Task<List<LicenceCategoryDto>> GetLicencesAsync();

        Task<LicenceCategoryDto> GetLicenceAsync(int licenceId);

        /// <summary>
        /// resetClient is optional and false by default, so callers that pass nothing keep the
        /// default behaviour.
        /// </summary>
        Task<UserProfile> GetUserProfileAsync(bool resetClient = false);

        Task<List<BookmarksDto>> GetBookmarksAsync();

        /// <summary>
        /// The outcome comes back as a bool for the caller to check.
        /// </summary>
        Task<bool> AddBookmark(BookmarksDto bookmark);

        Task<LicenceCategoryDto> GetCurrentLicenceCategoryAsync();

        Task<bool> SetCurrentLicenceCategoryAsync(LicenceCategoryDto licence);

        Task<SynthesisDto> GetSynthesisByChapterAsync(int chapterId);

        Task<List<ChapterResultDto>> GetChapterResultsAsync();

        Task<int> GetProgressScoreAsync();

        Task<SimulatorsHistoryDto> GetExamsHistoryAsync();

        Task<int> GetSmartExamAvailabilityPercentageAsync();

        Task<List<PaymentPlanDto>> GetPaymentPlansAsync();

        Task<PaymentPlanDto> GetPaymentPlanAsync(int planId);

        Task<bool> SaveSimulatorLogAsync(SimulatorLogDto simulatorLog);

        Task<List<ProgressAdvise>> GetAllAdvises();

        Task ClearAllAsync();

        /// <summary>
        /// Sync is the only member that returns no Task, so callers cannot await its completion.
        /// </summary>
        void Sync();
    }
}
