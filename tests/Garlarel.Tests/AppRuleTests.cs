/*
 * Checks the app's rules below the screens by calling the services that DependencyService hands
 * out, inside OnPhone. OnPhone starts a Phone and pumps its looper until the test's task
 * completes. ChooseCarLicence creates the anonymous car-licence user that most tests need. Play
 * drives a simulator series to its end, with a right or wrong answer chosen for each question. The
 * tests then compare sizes, scores, thresholds, sync dates and offline reads with what the API
 * stub serves. A test's awaits capture the looper as their context, so they only progress while
 * OnPhone pumps it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DeviceHost;
using Garlarel.Mobile.Helpers;
using Garlarel.Mobile.Services;
using Garlarel.Mobile.ViewModels;
using Garlarel.Mobile.Views;
using Garlarel.SDK.Models;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xunit;

namespace Garlarel.Tests
{
    // The rules the app's features rest on, through the services the app registers, on the app's main thread.
    [Collection("phone")]
    public class AppRuleTests
    {
        // Starts the app, then runs the test on its main thread (the looper the start installed here) until done.
        static void OnPhone(Func<Task> test)
        {
            var phone = new Phone();
            // The cast expects the start to have left a Looper as the current synchronization
            // context; the awaits in the test post their continuations to it.
            var looper = (Looper)SynchronizationContext.Current;
            // The test runs synchronously up to its first await. The loop then calls RunOne
            // between checks, and after 60 seconds it fails with the rendered screen as the
            // message.
            var task = test();
            for (var watch = Stopwatch.StartNew(); !task.IsCompleted; looper.RunOne(20))
                Assert.True(watch.Elapsed.TotalSeconds < 60, phone.Screen);
            // GetResult rethrows the test's own exception rather than an AggregateException, so
            // xUnit reports the failed assertion itself.
            task.GetAwaiter().GetResult();
        }

        static T Get<T>() where T : class => DependencyService.Get<T>();

        // An anonymous user on the car licence, as the introduction and the licence list make one.
        static async Task<LicenceCategoryDto> ChooseCarLicence()
        {
            Assert.True(await Get<IUserService>().AnonymousLoginAsync());
            // First throws if no licence with id 2 is listed.
            var licence = (await Get<IDataService>().GetLicencesAsync()).First(l => l.Id == 2);
            Assert.True(await Get<IDataService>().SetCurrentLicenceCategoryAsync(licence));
            Settings.UserLicenceId = licence.Id;
            return licence;
        }

        // Plays a whole series; the series must end right after its last question.
        static async Task<(List<QuestionDto> Shown, SimulatorResultDto Result)> Play(SimulatorTypeDto type, Func<QuestionDto, bool> right, int entityId = 0)
        {
            var simulator = Get<ISimulatorService>();
            // entityId is passed straight through. The tests give a chapter id for Exercice, and
            // either 0 or that same id for the other types.
            Assert.True(await simulator.StartSimulator(type, entityId));
            var shown = new List<QuestionDto>();
            while (!simulator.IsFinished)
            {
                var question = simulator.GetQuestion();
                var isRight = right(question);
                shown.Add(question);
                // The answer given is the first one whose IsRight matches the choice, so each
                // question needs both a right and a wrong answer, or First throws.
                await simulator.GiveAnswer(question.Answers.First(a => a.IsRight == isRight));
            }
            // This count proves that IsFinished turned true exactly after NumberOfQuestions
            // answers, not before and not later.
            Assert.Equal(simulator.NumberOfQuestions, shown.Count);
            return (shown, await simulator.FinishSimulator());
        }

        // Wrong on the first non-serious questions only, so the score is the number of right answers.
        static Func<QuestionDto, bool> WrongOnNonSerious(int wrong) => q => q.IsSeriousFault || wrong-- <= 0;

        /// <summary>
        /// The first chapter the data service returns is used as the Exercice entity.
        /// </summary>
        static async Task<int> FirstChapter() => (await Get<IDataService>().GetChaptersAsync())[0].Id;

        [Fact]
        public void A_series_has_the_size_of_its_type_and_an_empty_one_never_ends() => OnPhone(async () =>
        {
            await ChooseCarLicence();
            // Expected sizes are 15 questions for a chapter exercise and 10 for priorities.
            Assert.Equal(15, (await Play(SimulatorTypeDto.Exercice, q => true, await FirstChapter())).Shown.Count);
            Assert.Equal(10, (await Play(SimulatorTypeDto.Priorities, q => true)).Shown.Count);

            var simulator = Get<ISimulatorService>();
            // Chapter -1 has no questions. The start still succeeds, but with zero questions
            // IsFinished stays false, so Play would never return on such a series.
            Assert.True(await simulator.StartSimulator(SimulatorTypeDto.Exercice, -1));
            Assert.Equal(0, simulator.NumberOfQuestions);
            Assert.False(simulator.IsFinished);
        });

        [Fact]
        public void A_free_exam_takes_evenly_spaced_questions_of_the_bank_in_order() => OnPhone(async () =>
        {
            var licence = await ChooseCarLicence();
            var bank = await Get<IDataService>().GetQuestionsAsync();
            // Integer division: with, say, 400 questions and 50 asked, step is 8, and the exam
            // takes indexes 0, 8, … 392 in bank order.
            var step = bank.Count / licence.NbrQuestions;
            var shown = (await Play(SimulatorTypeDto.Examen, q => true)).Shown;
            Assert.Equal(Enumerable.Range(0, licence.NbrQuestions).Select(i => bank[i * step].Id), shown.Select(q => q.Id));

            // Fewer stored questions than the exam asks for: each is taken once.
            await Get<IStorageService>().SaveAsync("questions", bank.Take(30).ToList());
            // LastSync is set after the shorter bank is saved. The next exam is then expected to
            // be built from those 30 questions, each used once and in order.
            Settings.LastSync = DateTime.UtcNow;
            Assert.Equal(bank.Take(30).Select(q => q.Id), (await Play(SimulatorTypeDto.Examen, q => true)).Shown.Select(q => q.Id));
        });

        [Fact]
        public void A_serious_fault_costs_four_points_in_exams_only_and_a_score_never_falls_below_zero() => OnPhone(async () =>
        {
            await ChooseCarLicence();
            QuestionDto fault = null;
            // Answers wrong only on the first serious-fault question: ??= stores that question in
            // fault, and afterwards only it compares equal. Resetting fault to null before reuse
            // lets the next series pick its own question.
            Func<QuestionDto, bool> wrongOnFirstSerious = q => !(q.IsSeriousFault && (fault ??= q) == q);

            var smart = await Play(SimulatorTypeDto.Smart, wrongOnFirstSerious);
            // Smart counts as an exam, so one wrong answer costs its own point plus four. For
            // example, 25 questions give 25 - 1 - 4 = 20.
            Assert.Equal(smart.Shown.Count - 1 - 4, smart.Result.Score);
            fault = null;
            // In an exercise the same fault costs only its own point, so 15 - 1 = 14.
            Assert.Equal(15 - 1, (await Play(SimulatorTypeDto.Exercice, wrongOnFirstSerious, await FirstChapter())).Result.Score);
            var allWrong = (await Play(SimulatorTypeDto.Smart, q => false)).Result;
            // With every answer wrong, the score stops at 0 instead of going negative, and each
            // detail counts all of its questions as errors.
            Assert.Equal((0, false), (allWrong.Score, allWrong.IsASuccess));
            Assert.All(allWrong.Details, d => Assert.Equal(d.NbrOfQuestions, d.NbrOfErrors));
        });

        [Fact]
        public void Each_type_succeeds_from_its_own_threshold() => OnPhone(async () =>
        {
            var licence = await ChooseCarLicence();
            var chapter = await FirstChapter();
            // Each tuple gives the type, the series size and the lowest passing score. The passing
            // run answers size - need questions wrong, and the failing run one more. For Exercice,
            // 3 wrong gives 12 and success, while 4 wrong gives 11 and failure.
            foreach (var (type, size, need) in new[] { (SimulatorTypeDto.Exercice, 15, 12), (SimulatorTypeDto.Priorities, 10, 7), (SimulatorTypeDto.Smart, 25, 21), (SimulatorTypeDto.Examen, licence.NbrQuestions, licence.NbrToSucceed) })
            {
                var pass = (await Play(type, WrongOnNonSerious(size - need), chapter)).Result;
                Assert.Equal((need, true), (pass.Score, pass.IsASuccess));
                var fail = (await Play(type, WrongOnNonSerious(size - need + 1), chapter)).Result;
                Assert.Equal((need - 1, false), (fail.Score, fail.IsASuccess));
            }
        });

        [Fact]
        public void A_full_sync_needs_a_login_and_runs_once_unless_forced() => OnPhone(async () =>
        {
            var sync = Get<ISyncDataService>();
            // Without a login the sync refuses, and no date is stored.
            Assert.False(await sync.FullSyncAsync());
            Assert.Null(await sync.GetLastSyncAsync());

            await ChooseCarLicence();
            Assert.True(await sync.FullSyncAsync());
            var first = await sync.GetLastSyncAsync();
            Assert.InRange(first.Value, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
            Assert.Equal(8 * 15, (await Get<IStorageService>().GetAsync<List<QuestionDto>>("questions")).Count);

            // A second sync without force is refused and keeps the first date. Forcing it runs the
            // sync again and moves the date later.
            Assert.False(await sync.FullSyncAsync());
            Assert.Equal(first, await sync.GetLastSyncAsync());
            Assert.True(await sync.FullSyncAsync(true));
            Assert.True(await sync.GetLastSyncAsync() > first);
        });

        [Fact]
        public void Offline_the_data_stored_online_is_returned() => OnPhone(async () =>
        {
            await ChooseCarLicence();
            var data = Get<IDataService>();
            Assert.True(await Get<ISyncDataService>().FullSyncAsync());
            // The reads that the offline test in TheoryPlansChatTests does not take.
            var reads = new Func<Task<object>>[]
            {
                async () => await data.GetLicencesAsync(), async () => await data.GetQuestionsAsync(), async () => await data.GetPrioritiesQuestionsAsync(),
                async () => await data.GetProgressScoreAsync(), async () => await data.GetSmartExamAvailabilityPercentageAsync(),
                async () => await data.GetPaymentPlansAsync(), async () => await data.GetExamsHistoryAsync()
            };
            // Each result is kept as JSON, so the offline results are compared by value with the
            // online ones.
            var online = new List<string>();
            foreach (var read in reads)
                online.Add(JsonConvert.SerializeObject(await read()));

            // Only the Essentials network flag changes and the API stub keeps running, so this
            // compares the data returned once the app sees no network.
            Xamarin.Essentials.DeviceHost.NetworkAccess = Xamarin.Essentials.NetworkAccess.None;
            for (var i = 0; i < reads.Length; i++)
                Assert.Equal(online[i], JsonConvert.SerializeObject(await reads[i]()));
        });

        [Fact]
        public void Navigation_opens_the_page_named_after_the_view_model() => OnPhone(async () =>
        {
            var navigation = Get<INavigationService>();
            // The page is found from the view-model name, so RegisterViewModel gives RegisterPage,
            // which receives the view model as its BindingContext.
            await navigation.NavigateToAsync<RegisterViewModel>(new UserProfile());
            var page = ((NavigationPage)Application.Current.MainPage).CurrentPage;
            Assert.IsType<RegisterPage>(page);
            Assert.IsType<RegisterViewModel>(page.BindingContext);

            // A view model without a page of the matching name is expected to throw a plain
            // Exception.
            var error = await Assert.ThrowsAsync<Exception>(() => navigation.NavigateToAsync<ProfileOptionsViewModel>());
            Assert.Contains("Cannot locate page type", error.Message);
        });
    }
}
