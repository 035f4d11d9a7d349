using System;
using System.Linq;
using System.Threading.Tasks;
using Garlarel.SDK;
using Garlarel.SDK.Exceptions;
using Garlarel.SDK.Models;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace Garlarel.Tests
{
    public class ApiTests : IClassFixture<WebApplicationFactory<Program>>
    {
        readonly WebApplicationFactory<Program> _api;
        public ApiTests(WebApplicationFactory<Program> api) => _api = api;

        async Task<GarlarelClient> SignedIn(bool anonymous = false)
        {
            var client = new GarlarelClient { HttpClient = _api.CreateClient() };
            var email = $"{Guid.NewGuid():N}@test.example";
            Assert.True(await client.Register(email, "Secret1!", "Secret1!", PlatformOrigin.MobileAndroid, anonymous));
            client.SetAuthorizationHeader((await client.GetUserToken(email, "Secret1!")).access_token);
            Assert.True(await client.SetCurrentLicenceCategory(new LicenceCategoryDto { Id = 2 }));
            return client;
        }

        [Fact]
        public async Task Account_AnonymousMadeReal_AndGoogleLogin()
        {
            var client = await SignedIn(true);
            Assert.True((await client.GetUserProfile()).IsAnonymous);
            Assert.False(await client.RegisterAnonymous("eleve@test.example", "Wrong1!", "Secret2!", "Secret2!"));
            Assert.True(await client.RegisterAnonymous("eleve@test.example", "Secret1!", "Secret2!", "Secret2!"));
            var profile = await client.GetUserProfile();
            Assert.Equal(("eleve@test.example", false, 2), (profile.Email, profile.IsAnonymous, profile.CurrentCategoryId));
            Assert.NotNull((await client.GetUserToken("eleve@test.example", "Secret2!")).access_token);

            client.SetAuthorizationHeader((await client.GetUserTokenByGoogleLogin("lea@gmail.example", "Android")).access_token);
            Assert.Equal(("lea@gmail.example", "Google"), ((await client.GetUserProfile()).Email, (await client.GetUserProfile()).LoginProvider));
        }

        [Fact]
        public async Task Token_WrongPassword_IsRefused()
        {
            var client = await SignedIn();
            var email = (await client.GetUserProfile()).Email;
            var error = await Assert.ThrowsAsync<SDKException>(() => client.GetUserToken(email, "Wrong1!"));
            Assert.Equal("invalid_grant", error.Error);
        }

        [Fact]
        public async Task Content_EnoughQuestionsPerLicence_SynthesesAndSigns()
        {
            var client = new GarlarelClient { HttpClient = _api.CreateClient() };
            var licences = await client.GetLicencesForMobile();
            Assert.Equal(new[] { 1, 2, 3 }, licences.Select(l => l.Id));
            foreach (var licence in licences)
            {
                var chapters = await client.GetChaptersWithQuestions(licence.Id);
                Assert.Contains(chapters, c => c.IsLimited);
                Assert.All(chapters, c => Assert.True(c.Questions.Count >= 15 && c.Questions.All(q => q.Answers.Count(a => a.IsRight) == 1 && q.ChapterID == c.Id)));
                Assert.True(chapters.Sum(c => c.Questions.Count) >= licence.NbrQuestions);
            }
            Assert.True((await client.GetPrioritiesQuestions()).Count(q => q.ChapterID == 73) >= 10);
            Assert.StartsWith("<h1>La voie publique</h1>", (await client.GetSynthesisByChapter(201)).Content);
            Assert.Equal("B1", (await client.GetTrafficSign(3)).Code);
        }

        [Fact]
        public async Task Bookmark_LevelSet_NoneRemovesIt()
        {
            var client = await SignedIn();
            await client.AddBookmark(new BookmarksDto { ChapterId = 202, LevelId = BookmarkLevel.BookmarkLevelToWork });
            await client.AddBookmark(new BookmarksDto { ChapterId = 202, LevelId = BookmarkLevel.BookmarkLevelMastered });
            Assert.Equal(BookmarkLevel.BookmarkLevelMastered, Assert.Single(await client.GetBookmarks(2)).LevelId);
            await client.AddBookmark(new BookmarksDto { ChapterId = 202, LevelId = BookmarkLevel.None });
            Assert.Empty(await client.GetBookmarks(2));
        }

        [Fact]
        public async Task Access_WithTransaction_LastsThePlanDays_FromTheStartDate()
        {
            var client = await SignedIn();
            Assert.Equal(new[] { 29, 32, 33, 36, 39 }, (await client.GetPaymentPlans()).Select(p => p.Id));
            Assert.True(await client.SubscribeToPremiumAccess(new UserAccessRequestDto { PaymentPlansId = 32, TransactionId = "GPA.1" }, PlatformOrigin.MobileAndroid));
            var profile = await client.GetUserProfile();
            Assert.Equal((true, 30, "GOLD"), (profile.IsPremium, profile.RemainingDays, profile.PayementPlan));
            Assert.True(await client.ResubscribeToPremiumAccess(new UserAccessDto { StartDate = DateTime.Now.AddDays(5), PaymentPlansId = 32 }));
            Assert.Equal(35, (await client.GetUserProfile()).RemainingDays);
        }

        [Fact]
        public async Task Access_WithoutTransaction_IsRefused()
        {
            var client = await SignedIn();
            Assert.False(await client.SubscribeToPremiumAccess(new UserAccessRequestDto { PaymentPlansId = 32 }, PlatformOrigin.MobileAndroid));
            Assert.False(await client.ResubscribeToPremiumAccess(new UserAccessDto { StartDate = DateTime.Now, PaymentPlansId = 32 }));
            Assert.False((await client.GetUserProfile()).IsPremium);
        }

        [Fact]
        public async Task Exam_AnsweredAndFinished_FeedsHistoryScoresAndSmartSeries()
        {
            var client = await SignedIn();
            var exam = await client.StartExamSimulator(2);
            Assert.Equal(50, exam.Questions.Select(q => q.Id).Distinct().Count());
            Assert.Equal(exam.Questions[3].Id, (await client.GetQuestionFromSimulator(exam.Id, 3)).Id);
            var missed = exam.Questions.First(q => q.IsSeriousFault);
            foreach (var q in exam.Questions)
            {
                var answer = await client.PostAnswer(new AnswerLogDto { SimulatorId = exam.Id, QuestionId = q.Id, AnswerId = q.Answers.First(a => a.IsRight == (q != missed)).Id });
                Assert.Equal((q != missed, q.AnswerInfo), (answer.IsRight, answer.AnswerInfo));
            }
            var result = await client.FinishSimulatorAndSendResults(exam);
            Assert.Equal((45, true, true), (result.Score, result.IsASuccess, result.IsFinished));

            var history = await client.GetSimulatorsHistory(SimulatorTypeDto.Examen);
            Assert.Equal((1, 45.0, 1), (history.Count, history.AverageScore, history.NbrOfSuccess));
            Assert.True((await client.GetChapterResults(2)).Single(c => c.ChapterId == missed.ChapterID).AverageScore < 100);
            Assert.Equal(100 * 49 / 120, await client.GetProgressScore());
            Assert.Equal(100, await client.GetSmartExamAvailability());
            Assert.True(await client.CheckSmartExamAvailability(2));
            Assert.Equal(missed.Id, (await client.StartSmartExamSimulator(2)).Questions[0].Id);
            Assert.Empty((await client.StartUltimateExamSimulator(2)).Questions.Select(q => q.Id).Intersect(exam.Questions.Select(q => q.Id)));
            Assert.Equal(70, (await client.GetUltimateQuestions(2)).Count);
        }

        [Fact]
        public async Task OtherSeries_AndAppLogs_FeedChapterResults()
        {
            var client = await SignedIn();
            Assert.All((await client.StartExerciceSimulator(203)).Questions, q => Assert.Equal(203, q.ChapterID));
            Assert.Equal(10, (await client.StartPrioritiesSimulator()).Questions.Count(q => q.ChapterID == 73));
            Assert.Equal(7, (await client.StartQuickTestSimulator(1, 7)).Questions.Count);
            Assert.Equal((await client.StartDailyTestSimulator(3)).Questions.Select(q => q.Id), (await client.StartDailyTestSimulator(3)).Questions.Select(q => q.Id));
            Assert.Equal(10, (await client.StartTrafficSignsGame()).Select(s => s.Code).Distinct().Count());

            var questions = await client.GetQuestionsByChapter(203);
            Assert.True(await client.AddSimulatorLog(new SimulatorLogDto { SimulatorType = SimulatorTypeDto.Exercice, EntityId = 203, AnswerLogs = questions.Select((q, i) => new AnswerLogDto { QuestionId = q.Id, ChapterId = 203, IsRight = i < 12, HasBeenGiven = true }).ToList() }));
            var chapter = (await client.GetChapterResults()).Single(c => c.ChapterId == 203);
            Assert.Equal((1, 80), (chapter.Count, chapter.AverageScore));
        }

        [Fact]
        public async Task BotProfile_LinkedFoundAndUpdated()
        {
            var client = await SignedIn();
            var conversation = Guid.NewGuid().ToString();
            Assert.True(await client.LinkUserBotProfile(new UserBotProfileDto { ConversationId = conversation }));
            var profile = await client.GetUserBotPofileByConversationId(conversation);
            Assert.Equal(2, profile.LicenceId);
            Assert.True(await client.UpdateUserBotPreferences(new UserBotProfileDto { ConversationId = conversation, LicenceId = 3 }));
            Assert.True(await client.UpdateUserBotDailyTestPreferences(new UserBotProfileDto { ConversationId = conversation, IsWithDailyTest = true, DailyTestHour = TimeSpan.FromHours(18) }));
            Assert.True(await client.UpdateUserBotConversationReference(new UserBotProfileDto { ConversationId = conversation, ConversationReference = "ref" }));
            var updated = await client.GetUserBotPofileByUserId(profile.UserId);
            Assert.Equal((3, true, TimeSpan.FromHours(18), "ref"), (updated.LicenceId, updated.IsWithDailyTest, updated.DailyTestHour, updated.ConversationReference));
            Assert.Contains(await client.GetUserBotPofiles(), p => p.ConversationId == conversation);
            Assert.True((await client.GetUserProfile()).HasBotProfile);
        }

        [Fact]
        public async Task Chatbot_AnswersFromTheBestMatchingQuestion()
        {
            var client = await SignedIn();
            var token = client.HttpClient.DefaultRequestHeaders.Authorization.Parameter;
            var answer = await client.GetChatbotResponseAsync(new ChatbotRequestDto { Question = "vitesse maximale d'une moto sur autoroute ?" }, token);
            Assert.EndsWith("Pour une moto sur autoroute, la vitesse maximale est de 120 km/h.", answer.output);
            Assert.StartsWith("Je n'ai trouvé aucune", (await client.GetChatbotResponseAsync(new ChatbotRequestDto { Question = "Bonjour" }, token)).output);
        }
    }
}
