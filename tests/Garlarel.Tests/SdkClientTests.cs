/*
 * Exercises GarlarelClient end to end against the API stub, which WebApplicationFactory hosts in
 * memory, with one factory shared by the whole class. SignedIn registers a fresh account under a
 * random email, signs in with its token and selects licence 2, so each test works as its own user.
 * The tests write through one call and read the result back through another, comparing ids, flags,
 * counts and scores.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Garlarel.SDK;
using Garlarel.SDK.Models;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace Garlarel.Tests
{
    // The SDK's calls through GarlarelClient against the API stub: what is sent is read back.
    public class SdkClientTests : IClassFixture<WebApplicationFactory<Program>>
    {
        readonly WebApplicationFactory<Program> _api;
        public SdkClientTests(WebApplicationFactory<Program> api) => _api = api;

        async Task<GarlarelClient> SignedIn(bool anonymous = false)
        {
            // The factory's in-memory HttpClient replaces the SDK's own, so requests never leave
            // the process.
            var client = new GarlarelClient { HttpClient = _api.CreateClient() };
            // A new Guid per account keeps the registrations distinct across tests that share the
            // factory.
            var email = $"{Guid.NewGuid():N}@test.example";
            Assert.True(await client.Register(email, "Secret1!", "Secret1!", PlatformOrigin.MobileAndroid, anonymous));
            // The access token becomes the Authorization header for every later call on this
            // client.
            client.SetAuthorizationHeader((await client.GetUserToken(email, "Secret1!")).access_token);
            Assert.True(await client.SetCurrentLicenceCategory(new LicenceCategoryDto { Id = 2 }));
            return client;
        }

        [Fact]
        public async Task An_anonymous_account_made_real_signs_in_with_its_new_password_and_google_signs_in()
        {
            var client = await SignedIn(true);
            Assert.True((await client.GetUserProfile()).IsAnonymous);
            var email = $"{Guid.NewGuid():N}@test.example";
            // Turns the anonymous account into a real one by giving the current password, then the
            // new one twice. The profile keeps licence 2, and the new password then signs in.
            Assert.True(await client.RegisterAnonymous(email, "Secret1!", "Secret2!", "Secret2!"));
            var profile = await client.GetUserProfile();
            Assert.Equal((email, false, 2), (profile.Email, profile.IsAnonymous, profile.CurrentCategoryId));
            Assert.NotNull((await client.GetUserToken(email, "Secret2!")).access_token);

            // Google sign-in takes an email and a platform string and is expected to give a token
            // for that email.
            client.SetAuthorizationHeader((await client.GetUserTokenByGoogleLogin("lea@gmail.example", "Android")).access_token);
            Assert.Equal("lea@gmail.example", (await client.GetUserProfile()).Email);
        }

        [Fact]
        public async Task Content_of_a_licence_reads_its_chapters_questions_synthesis_and_a_sign()
        {
            var client = new GarlarelClient { HttpClient = _api.CreateClient() };
            var licence = (await client.GetLicencesForMobile()).First();
            var chapters = await client.GetChaptersWithQuestions(licence.Id);
            // The syntheses and the chapters of a licence are expected to share ids in the same
            // order, and each question to carry its chapter's id.
            Assert.Equal((await client.GetSyntheses(licence.Id)).Select(c => c.Id), chapters.Select(c => c.Id));
            Assert.All(chapters, c => Assert.All(c.Questions, q => Assert.Equal(c.Id, q.ChapterID)));
            Assert.NotEmpty(chapters.SelectMany(c => c.Questions));
            Assert.NotEmpty(await client.GetPrioritiesQuestions());
            Assert.Equal(chapters[0].Id, (await client.GetSynthesisByChapter(chapters[0].Id)).ChapterID);
            Assert.Equal(3, (await client.GetTrafficSign(3)).Id);
        }

        [Fact]
        public async Task A_bookmark_is_listed_and_a_plan_bought_from_a_start_date_gives_its_days()
        {
            var client = await SignedIn();
            var chapter = (await client.GetChapters(2))[0].Id;
            // A bookmark on the first chapter of licence 2 is read back as the only one.
            Assert.True(await client.AddBookmark(new BookmarksDto { ChapterId = chapter, LevelId = BookmarkLevel.BookmarkLevelMastered }));
            var bookmark = Assert.Single(await client.GetBookmarks(2));
            Assert.Equal((chapter, BookmarkLevel.BookmarkLevelMastered), (bookmark.ChapterId, bookmark.LevelId));

            // Subscribing to the last plan listed is expected to show premium, with that plan's
            // days and name, on the profile.
            var plan = (await client.GetPaymentPlans()).Last();
            Assert.True(await client.SubscribeToPremiumAccess(new UserAccessRequestDto { PaymentPlansId = plan.Id, TransactionId = "GPA.1" }, PlatformOrigin.MobileAndroid));
            var profile = await client.GetUserProfile();
            Assert.Equal((true, plan.NbrOfDays, plan.Name), (profile.IsPremium, profile.RemainingDays, profile.PayementPlan));
            // A start date five days ahead is expected to add those days, giving NbrOfDays + 5.
            Assert.True(await client.ResubscribeToPremiumAccess(new UserAccessDto { StartDate = DateTime.Now.AddDays(5), PaymentPlansId = plan.Id }));
            Assert.Equal(plan.NbrOfDays + 5, (await client.GetUserProfile()).RemainingDays);
        }

        [Fact]
        public async Task A_series_started_answered_and_finished_gives_its_result_and_history_and_every_series_starts()
        {
            var client = await SignedIn();
            var chapter = (await client.GetChapters(2))[1].Id;
            // Every exercise question must belong to the chosen second chapter.
            Assert.All((await client.StartExerciceSimulator(chapter)).Questions, q => Assert.Equal(chapter, q.ChapterID));
            var questions = await client.GetQuestionsByChapter(chapter);
            // Logging all of the chapter's questions as right gives one result for that chapter,
            // at 100.
            Assert.True(await client.AddSimulatorLog(new SimulatorLogDto { SimulatorType = SimulatorTypeDto.Exercice, EntityId = chapter, AnswerLogs = questions.Select(q => new AnswerLogDto { QuestionId = q.Id, ChapterId = chapter, IsRight = true, HasBeenGiven = true }).ToList() }));
            Assert.Equal((1, 100), (await client.GetChapterResults(2)).Where(c => c.ChapterId == chapter).Select(c => (c.Count, c.AverageScore)).Single());
            // Once a result exists, progress and smart-exam availability are both expected to lie
            // between 1 and 100.
            Assert.InRange(await client.GetProgressScore(), 1, 100);
            Assert.InRange(await client.GetSmartExamAvailability(), 1, 100);

            var exam = await client.StartExamSimulator(2);
            // The second argument is an index, so 3 gives the fourth question.
            Assert.Equal(exam.Questions[3].Id, (await client.GetQuestionFromSimulator(exam.Id, 3)).Id);
            foreach (var q in exam.Questions)
            {
                // Only the first question is answered wrong, and each reply's IsRight must match
                // the answer chosen.
                var isRight = q != exam.Questions[0];
                Assert.Equal(isRight, (await client.PostAnswer(new AnswerLogDto { SimulatorId = exam.Id, QuestionId = q.Id, AnswerId = q.Answers.First(a => a.IsRight == isRight).Id })).IsRight);
            }
            var result = await client.FinishSimulatorAndSendResults(exam);
            Assert.True(result.IsFinished);
            Assert.Equal(result.Score, (await client.GetSimulatorResult(exam.Id)).Score);
            // The fresh account has exactly one exam in its history, with the score just given.
            Assert.Equal(result.Score, Assert.Single((await client.GetSimulatorsHistory(SimulatorTypeDto.Examen)).Results).Score);

            // The second argument sets the quick test's size.
            Assert.Equal(7, (await client.StartQuickTestSimulator(2, 7)).Questions.Count);
            // The other starters only need to return some questions.
            foreach (var start in new Func<Task<SimulatorDto>>[] { client.StartPrioritiesSimulator, () => client.StartSmartExamSimulator(2), () => client.StartDailyTestSimulator(2), () => client.StartUltimateExamSimulator(2) })
                Assert.NotEmpty((await start()).Questions);
            Assert.NotEmpty(await client.GetUltimateQuestions(2));
            Assert.NotEmpty(await client.StartTrafficSignsGame());
        }

        [Fact]
        public async Task A_bot_profile_linked_is_found_updated_and_listed_and_the_chatbot_answers()
        {
            var client = await SignedIn();
            var conversation = Guid.NewGuid().ToString();
            // The bot profile is keyed by its conversation id. Three updates each set one group of
            // fields, and all of them are read back through the user id.
            Assert.True(await client.LinkUserBotProfile(new UserBotProfileDto { ConversationId = conversation }));
            var profile = await client.GetUserBotPofileByConversationId(conversation);
            Assert.True(await client.UpdateUserBotPreferences(new UserBotProfileDto { ConversationId = conversation, LicenceId = 3 }));
            Assert.True(await client.UpdateUserBotDailyTestPreferences(new UserBotProfileDto { ConversationId = conversation, IsWithDailyTest = true, DailyTestHour = TimeSpan.FromHours(18) }));
            Assert.True(await client.UpdateUserBotConversationReference(new UserBotProfileDto { ConversationId = conversation, ConversationReference = "ref" }));
            var updated = await client.GetUserBotPofileByUserId(profile.UserId);
            Assert.Equal((3, true, TimeSpan.FromHours(18), "ref"), (updated.LicenceId, updated.IsWithDailyTest, updated.DailyTestHour, updated.ConversationReference));
            Assert.Contains(await client.GetUserBotPofiles(), p => p.ConversationId == conversation);

            // The chatbot call takes the bearer token separately, so it is read back from the
            // client's header.
            var token = client.HttpClient.DefaultRequestHeaders.Authorization.Parameter;
            Assert.NotEmpty((await client.GetChatbotResponseAsync(new ChatbotRequestDto { Question = "Peut-on garer une voiture sur le trottoir ?" }, token)).output);
        }
    }
}
