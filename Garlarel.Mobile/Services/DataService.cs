/*
 * Loads the app's questions, chapters, licence categories, profile, bookmarks, progress figures,
 * payment plans and exam history. Each call chooses between the remote Client and a key-value
 * store reached through IStorageService. Many getters share one pattern: when the device reports
 * any network access, they ask the Client and save the answer under a fixed key; offline, they
 * return whatever that key holds. Some getters read a key they never write, and some always go to
 * the Client. ClearAllAsync removes every key used here, and Sync starts a background
 * data-then-image synchronisation without waiting for it.
 */
using Garlarel.Mobile.Helpers;
using Garlarel.Mobile.Models;
using Garlarel.Mobile.Resx;
using Garlarel.SDK.Exceptions.Requests;
using Garlarel.SDK.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Garlarel.Mobile.Services
{
    /// <summary>
    /// Data facade that pairs the remote Client (from the base class) with local storage keyed by
    /// fixed strings. Callers never pick online or offline themselves: each method decides, usually
    /// from IsConnected at the moment of the call.
    /// </summary>
    public class DataService : Implementations.ServiceBase, IDataService
    {
        /// <summary>
        /// Local cache. Every key string below is shared between the writing and reading branches,
        /// so renaming one side alone makes offline reads come back empty.
        /// </summary>
        private readonly IStorageService _storageService;
        private readonly Interfaces.ILocalize _localizeService;
        /// <summary>
        /// Used only to ask whether a sync has ever completed. Sync resolves its own instance
        /// through DependencyService.
        /// </summary>
        private readonly ISyncDataService _syncDataService;

        /// <summary>
        /// Dependencies are resolved from the Xamarin.Forms DependencyService at construction. They
        /// must be registered before the first DataService is created.
        /// </summary>
        public DataService()
        {
            this._storageService = DependencyService.Get<IStorageService>();
            this._localizeService = DependencyService.Get<Interfaces.ILocalize>();
            this._syncDataService = DependencyService.Get<ISyncDataService>();

        }

        #region Questions

        /// <summary>
        /// Unlike the other getters, this chooses its source from whether a sync has happened, not
        /// from connectivity. After any sync it trusts the "questions" cache. Before any sync it
        /// always calls the Client, even offline.
        /// </summary>
        public async Task<List<QuestionDto>> GetQuestionsAsync()
        {            
            var questions = new List<QuestionDto>();
            if ((await _syncDataService.GetLastSyncAsync()).HasValue)
            {
                questions = await _storageService.GetAsync<List<QuestionDto>>("questions");
            }
            else
            {
                var chaptersWithQuestions = await Client.GetChaptersWithQuestions(Settings.UserLicenceId);
                // Flattens every chapter's question list into one list. Distinct uses
                // QuestionDto's own equality, so without an override only repeated references are
                // dropped.
                questions = chaptersWithQuestions.SelectMany(c => c.Questions).Distinct().ToList();
            }
            return questions;
        }

        /// <summary>
        /// Online results go straight back without being cached. Offline, the method filters the
        /// full "questions" cache by ChapterID, and returns an empty list when that cache holds
        /// nothing.
        /// </summary>
        public async Task<List<QuestionDto>> GetQuestionsByChapterAsync(int chapterId)
        {
            var questions = new List<QuestionDto>();
            if (IsConnected())
            {
                questions = await Client.GetQuestionsByChapter(chapterId);
            }
            else
            {
                var allQuestions = await _storageService.GetAsync<List<QuestionDto>>("questions");
                if (allQuestions != null)
                {
                    questions = allQuestions.Where(q => q.ChapterID == chapterId).ToList();
                }
            }
            return questions;
        }

        /// <summary>
        /// This method never writes "priorities"; the offline branch returns only what some other
        /// writer has stored under that key.
        /// </summary>
        public async Task<List<QuestionDto>> GetPrioritiesQuestionsAsync()
        {
            var questions = new List<QuestionDto>();

            if (IsConnected())
            {
                questions = await Client.GetPrioritiesQuestions();
            }
            else
            {
                questions = await _storageService.GetAsync<List<QuestionDto>>("priorities");
            }
            return questions;
        }

        /// <summary>
        /// Always calls the Client, with no offline branch. It returns null, not an empty list,
        /// when the simulator comes back null.
        /// </summary>
        public async Task<List<QuestionDto>> GetSmartExamQuestionsAsync()
        {
            var simulator = await Client.StartSmartExamSimulator(Settings.UserLicenceId);

            return simulator?.Questions;
        }

        public async Task<List<QuestionDto>> GetUltimateExamQuestionsAsync()
        {
            var simulator = await Client.StartUltimateExamSimulator(Settings.UserLicenceId);

            return simulator?.Questions;
        }

        #endregion

        #region Chapters

        /// <summary>
        /// Online, it fetches the chapters for Settings.UserLicenceId and overwrites the "chapters"
        /// cache before returning.
        /// </summary>
        public async Task<List<ChapterDto>> GetChaptersAsync()
        {                        
            List<ChapterDto> chapters;
            if (IsConnected())
            {
                chapters = await Client.GetChapters(Settings.UserLicenceId);
                await _storageService.SaveAsync("chapters", chapters);
            }
            else
            {
                chapters = await _storageService.GetAsync<List<ChapterDto>>("chapters");
            }
            return chapters;
        }

        #endregion

        #region Licences categories

        /// <summary>
        /// The online branch does not call the Client: it saves and returns the fixed list from
        /// GetLicences. This keeps "licences" filled for GetLicenceAsync and
        /// GetCurrentLicenceCategoryAsync, which read only the cache.
        /// </summary>
        public async Task<List<LicenceCategoryDto>> GetLicencesAsync()
        {
            List<LicenceCategoryDto> licences;
            if (IsConnected())
            {
                licences = GetLicences();
                await _storageService.SaveAsync("licences", licences);
            }
            else
            {
                licences = await _storageService.GetAsync<List<LicenceCategoryDto>>("licences");
            }
            return licences;
        }

        /// <summary>
        /// Reads only the cache, so it returns null until GetLicencesAsync has stored "licences" or
        /// when no entry has the given Id.
        /// </summary>
        public async Task<LicenceCategoryDto> GetLicenceAsync(int licenceId)
        {
            LicenceCategoryDto licence = null;
            var licences = await _storageService.GetAsync<List<LicenceCategoryDto>>("licences");
            if (licences != null)
            {
                licence = licences.Where(x => x.Id == licenceId).FirstOrDefault();
            }
            return licence;
        }

        /// <summary>
        /// Loads the profile first, which may call the Client and rewrite the "profile" cache. It
        /// then matches profile.CurrentCategoryId against the cached licences. The result is null
        /// if either one is missing or nothing matches.
        /// </summary>
        public async Task<LicenceCategoryDto> GetCurrentLicenceCategoryAsync()
        {
            LicenceCategoryDto licence = null;
            var profile = await GetUserProfileAsync();
            var licences = await _storageService.GetAsync<List<LicenceCategoryDto>>("licences");
            if (licences != null && profile != null)
            {
                licence = licences.Where(x => x.Id == profile.CurrentCategoryId).FirstOrDefault();
            }
            return licence;
        }

        public async Task<bool> SetCurrentLicenceCategoryAsync(LicenceCategoryDto licence)
        {
            return await Client.SetCurrentLicenceCategory(licence);
        }

        #endregion

        #region Account

        /// <summary>
        /// Needs both network access and a non-blank Settings.AccessToken to go online. Without a
        /// token it falls back to the cached "profile" even when connected. The token is handed to
        /// OnAuthentication before the request is made.
        /// </summary>
        public async Task<UserProfile> GetUserProfileAsync(bool resetClient = false)
        {            
            UserProfile profile;            
            if (IsConnected() && !string.IsNullOrWhiteSpace(Settings.AccessToken))
            {
                OnAuthentication(Settings.AccessToken);
                profile = await Client.GetUserProfile();
                await _storageService.SaveAsync("profile", profile);
            }
            else
            {
                profile = await _storageService.GetAsync<UserProfile>("profile");
            }
            return profile;
        }

        /// <summary>
        /// Online, fetches the bookmarks for the current licence and replaces the "bookmarks"
        /// cache. AddBookmark does not touch that cache, so a new bookmark only appears offline
        /// after the next online fetch.
        /// </summary>
        public async Task<List<BookmarksDto>> GetBookmarksAsync()
        {                        
            List<BookmarksDto> bookmarks;
            if (IsConnected())
            {
                bookmarks = await Client.GetBookmarks(Settings.UserLicenceId);
                await _storageService.SaveAsync("bookmarks", bookmarks);
            }
            else
            {
                bookmarks = await _storageService.GetAsync<List<BookmarksDto>>("bookmarks");
            }
            return bookmarks;
        }

        /// <summary>
        /// Offline, it searches the "syntheses" cache, which this class never writes. The
        /// null-conditional gives null when the cache is empty, as does a chapter with no match.
        /// </summary>
        public async Task<SynthesisDto> GetSynthesisByChapterAsync(int chapterId)
        {
            SynthesisDto synthesis = null;
            if (IsConnected())
            {
                synthesis = await Client.GetSynthesisByChapter(chapterId);
            }
            else
            {
                var syntheses = await _storageService.GetAsync<List<SynthesisDto>>("syntheses");
                synthesis = syntheses?.Where(s => s.ChapterID == chapterId).FirstOrDefault();
            }
            return synthesis;
        }

        public Task<bool> AddBookmark(BookmarksDto bookmark)
        {
            return Client.AddBookmark(bookmark);
        }

        #endregion

        #region Progress

        public async Task<List<ChapterResultDto>> GetChapterResultsAsync()
        {
            List<ChapterResultDto> chapters;
            if (IsConnected())
            {
                chapters = await Client.GetChapterResults();
                await _storageService.SaveAsync("chapter_results", chapters);
            }
            else
            {
                chapters = await _storageService.GetAsync<List<ChapterResultDto>>("chapter_results");
            }
            return chapters;
        }

        /// <summary>
        /// Online, it caches the score under "progress_score" so the offline branch can return the
        /// last value seen.
        /// </summary>
        public async Task<int> GetProgressScoreAsync()
        {
            int progressScore = 0;
            if (IsConnected())
            {
                progressScore = await Client.GetProgressScore();
                await _storageService.SaveAsync("progress_score", progressScore);
            }
            else
            {
                progressScore = await _storageService.GetAsync<int>("progress_score");
            }
            return progressScore;
        }

        /// <summary>
        /// The percentage is cached under "smart_exam_available", the same key ClearAllAsync
        /// removes.
        /// </summary>
        public async Task<int> GetSmartExamAvailabilityPercentageAsync()
        {
            int percentage;
            if (IsConnected())
            {
                percentage = await Client.GetSmartExamAvailability();
                await _storageService.SaveAsync("smart_exam_available", percentage);
            }
            else
            {
                percentage = await _storageService.GetAsync<int>("smart_exam_available");
            }
            return percentage;
        }

        #endregion

        #region Payments

        public async Task<List<PaymentPlanDto>> GetPaymentPlansAsync()
        {
            List<PaymentPlanDto> plans;
            if (IsConnected())
            {
                plans = await Client.GetPaymentPlans();
                await _storageService.SaveAsync("payment_plans", plans);
            }
            else
            {
                plans = await _storageService.GetAsync<List<PaymentPlanDto>>("payment_plans");
            }
            return plans;
        }

        /// <summary>
        /// Goes through GetPaymentPlansAsync, so it uses the online or cached plan list under the
        /// same connectivity rule, then picks the first plan whose Id matches, or null.
        /// </summary>
        public async Task<PaymentPlanDto> GetPaymentPlanAsync(int planId)
        {
            var plans = await GetPaymentPlansAsync();
            var plan = plans.Where(x => x.Id == planId).FirstOrDefault();
            return plan;
        }

        #endregion

        #region Simulator 

        /// <summary>
        /// Online, it returns the Client's answer. Offline, it reads the "simulator_logs" list, or
        /// starts one when the key is empty, appends the log, writes the whole list back and
        /// reports true. The log is queued locally, not sent.
        /// </summary>
        public async Task<bool> SaveSimulatorLogAsync(SimulatorLogDto simulatorLog)
        {
            if (IsConnected())
            {
                return await Client.AddSimulatorLog(simulatorLog);
            }
            else
            {
                var simulatorLogs = await _storageService.GetAsync<List<SimulatorLogDto>>("simulator_logs");
                if (simulatorLogs == null)
                {
                    simulatorLogs = new List<SimulatorLogDto>();
                }
                simulatorLogs.Add(simulatorLog);
                await _storageService.SaveAsync("simulator_logs", simulatorLogs);
                return true;
            }
        }

        /// <summary>
        /// Requests only the exam-type simulator history (SimulatorTypeDto.Examen) and caches it
        /// under "simulators_history".
        /// </summary>
        public async Task<SimulatorsHistoryDto> GetExamsHistoryAsync()
        {
            SimulatorsHistoryDto simulatorsHistory;
            if (IsConnected())
            {
                simulatorsHistory = await Client.GetSimulatorsHistory(SimulatorTypeDto.Examen);
                await _storageService.SaveAsync("simulators_history", simulatorsHistory);
            }
            else
            {
                simulatorsHistory = await _storageService.GetAsync<SimulatorsHistoryDto>("simulators_history");
            }
            return simulatorsHistory;
        }

        #endregion

        #region Storage

        /// <summary>
        /// Removes each cache key one after another, including "syntheses", "priorities" and
        /// "questions_ultimate", which this class does not write itself.
        /// </summary>
        public async Task ClearAllAsync()
        {
            await _storageService.RemoveAsync("bookmarks");
            await _storageService.RemoveAsync("chapter_results");
            await _storageService.RemoveAsync("progress_score");
            await _storageService.RemoveAsync("chapters");
            await _storageService.RemoveAsync("licences");
            await _storageService.RemoveAsync("payment_plans");
            await _storageService.RemoveAsync("profile");
            await _storageService.RemoveAsync("questions");
            await _storageService.RemoveAsync("simulator_logs");
            await _storageService.RemoveAsync("smart_exam_available");
            await _storageService.RemoveAsync("syntheses");
            await _storageService.RemoveAsync("priorities");
            await _storageService.RemoveAsync("questions_ultimate");
            await _storageService.RemoveAsync("simulators_history");
        }

        /// <summary>
        /// Returns at once: the work runs on a thread-pool task that the caller cannot await. The
        /// image sync starts only when the data sync returns true. Every exception ends the task
        /// without reaching the caller.
        /// </summary>
        public void Sync()
        {
            if (Connectivity.NetworkAccess != NetworkAccess.None)
            {
                Task.Run(async () =>
                {
                    try
                    {
                        if (await DependencyService.Get<ISyncDataService>().FullSyncAsync(true))
                        {
                            await DependencyService.Get<ISyncImageService>().FullSyncAsync(true);
                        }
                    }
                    catch (NoConnectionOnRequestException)
                    {
                    }
                    catch (LostConnectionOnRequestException)
                    {
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception)
                    {
                    }
                });
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Any NetworkAccess value other than None counts as connected, including Local,
        /// ConstrainedInternet and Unknown.
        /// </summary>
        private bool IsConnected()
        {
            return Connectivity.NetworkAccess != NetworkAccess.None;
        }

        #endregion               

        #region Data List 

        /// <summary>
        /// Builds a new hard-coded list on each call, ordered by Id 2, 3, 1. NbrQuestions and
        /// NbrToSucceed are set per category, for example 50 and 41 for Id 2.
        /// </summary>
        private List<LicenceCategoryDto> GetLicences()
        {
            var licences = new List<LicenceCategoryDto>
            {
                new LicenceCategoryDto
                {
                    Id = 2,
                    Number = 2,
                    Title = "Permis Voiture",
                    Description = "La catégorie B comprend plus de 1100 questions réparties dans 18 chapitres avec théorie.",
                    NbrQuestions = 50,
                    NbrToSucceed = 41,
                    PictureUrl = "permis_b.png"
                },
                new LicenceCategoryDto
                {
                    Id = 3,
                    Number = 3,
                    Title = "Permis Moto",
                    Description = "La catégorie A, A1, A2 comprend plus de 850 questions réparties dans 16 chapitres avec théorie.",
                    NbrQuestions = 50,
                    NbrToSucceed = 41,
                    PictureUrl = "permis_a.png"
                },
                new LicenceCategoryDto
                {
                    Id = 1,
                    Number = 1,
                    Title = "Permis Cyclomoteur",
                    Description = "La catégorie AM comprend plus de 700 questions réparties dans 13 chapitres avec théorie.",
                    NbrQuestions = 40,
                    NbrToSucceed = 31,
                    PictureUrl = "permis_am.png"
                }
            };
            return licences;
        }

        /// <summary>
        /// Marked async but awaits nothing, so it returns an already-completed task. That task
        /// holds a new list of eleven advises, one for each ProgressAdviseType listed, each with
        /// its own title, subtitle and image name.
        /// </summary>
        public async Task<List<ProgressAdvise>> GetAllAdvises()
        {
            var advises = new List<ProgressAdvise>
            {
                new ProgressAdvise
                {
                    Type = ProgressAdviseType.AskToCodeGPT,
                    Title = "Pose-moi tes questions",
                    Subtitle = "Je suis incollable sur la matière de l'examen, le code de la route et les astuces pour réussir !",
                    Image = "chat_icon"
                },
                new ProgressAdvise
                {
                    Type = ProgressAdviseType.DoSomeExercices,
                    Title = "Fais des exercices",
                    Subtitle = "Apprends de tes erreurs et augmente ton score.",
                    Image = "simulators_exercices"
                },
                new ProgressAdvise
                {
                    Type = ProgressAdviseType.ReadSomeTheory,
                    Title = "Parcours la théorie",
                    Subtitle = "Nous avons résumé pour toi les grandes lignes pour démarrer en douceur.",
                    Image = "app_theory"
                },
                new ProgressAdvise
                {
                    Type = ProgressAdviseType.ReadAgainSomeTheory,
                    Title = "Relis la théorie",
                    Subtitle = "Une petite piqûre de rappel théorique ne fait jamais de mal.",
                    Image = "app_theory"
                },
                new ProgressAdvise
                {
                    Type = ProgressAdviseType.DoSomeExams,
                    Title = "Fais des examens",
                    Subtitle = "Tu es prêt à tester tes connaissances en situation réelle.",
                    Image = "simulators_exam"
                },
                new ProgressAdvise
                {
                    Type = ProgressAdviseType.PlayPriorityGame,
                    Title = "Fais un petit jeu !",
                    Subtitle = "Amuse-toi en améliorant ton score au jeu des priorités.",
                    Image = "games_priorities"
                },
                new ProgressAdvise
                {
                    Type = ProgressAdviseType.TakeASmartTest,
                    Title = "Fais un examen malin",
                    Subtitle = "Augmente rapidement ton score en te focalisant sur tes erreurs.",
                    Image = "simulators_smart"
                },
                new ProgressAdvise
                {
                    Type = ProgressAdviseType.TakeAUltimateTest,
                    Title = "Fais un test ultime",
                    Subtitle = "Découvre si tu es prêt pour passer l'examen.",
                    Image = "simulators_ultimate"
                },
                new ProgressAdvise
                {
                    Type = ProgressAdviseType.CreateAccount,
                    Title = "Crée-toi un compte",
                    Subtitle = "Avec ton compte, tu ne perds jamais ta progression et tu peux t'entrainer sur notre site web.",
                    Image = "intro_register"
                },
                new ProgressAdvise
                {
                    Type = ProgressAdviseType.CreateAccountUrgent,
                    Title = "Ton forfait n'est pas sauvegardé !",
                    Subtitle = "Crée un compte pour être sûr de ne pas perdre ton forfait.",
                    Image = "app_warning"
                },
                new ProgressAdvise
                {
                    Type = ProgressAdviseType.GoPremium,
                    Title = "Deviens premium",
                    Subtitle = "Débloque tout notre contenu pour être sûr de réussir l'examen !",
                    Image = "package_fast"
                }
            };
            return advises;
        }

        #endregion
    }
}
