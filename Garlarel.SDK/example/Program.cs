// The SDK's calls against the API at GARLAREL_API_URL (e.g. stubs/GarlarelApi), printing what comes back.
using Garlarel.SDK;
using Garlarel.SDK.Models;

// The client starts without an authorization header; the token is attached only after the first
// account has been registered and logged in.
var client = new GarlarelClient();
var n = Random.Shared.Next(100000);
// Each result is printed as "what: value" through the value's ToString, so bools appear as True or
// False.
void Show(string what, object value) => Console.WriteLine($"{what}: {value}");

Console.WriteLine("== Account");
Show("Register (anonymous, Android)", await client.Register($"anonyme{n}@user.example", "Secret1!", "Secret1!", PlatformOrigin.MobileAndroid, true));
// The same e-mail and password just registered are used to fetch the token; only access_token is
// kept.
var token = (await client.GetUserToken($"anonyme{n}@user.example", "Secret1!")).access_token;
// Only the first eight characters are printed, and the range throws if the token is shorter than
// eight.
Show("Token", token[..8] + "...");
// Every call after this goes out with the token fetched above.
client.SetAuthorizationHeader(token);
Show("Anonymous account made real", await client.RegisterAnonymous($"eleve{n}@user.example", "Secret1!", "Secret2!", "Secret2!"));
// The profile read next prints CurrentCategoryId, which shows whether category 2 was stored.
Show("Current category set to 2", await client.SetCurrentLicenceCategory(new LicenceCategoryDto { Id = 2 }));
var profile = await client.GetUserProfile();
Show("Profile", $"{profile.Email}, anonymous {profile.IsAnonymous}, category {profile.CurrentCategoryId}, premium {profile.IsPremium}");
// Only whether the Google login returned a non-null token is printed, not the token itself.
Show("Google login gives a token", (await client.GetUserTokenByGoogleLogin($"lea{n}@gmail.example", "Android")).access_token != null);

Console.WriteLine("== Content");
Show("Licences (mobile)", string.Join(", ", (await client.GetLicencesForMobile()).Select(l => $"{l.Id} {l.Title} ({l.NbrToSucceed}/{l.NbrQuestions})")));
Show("Licences", (await client.GetLicences()).Count);
// chapters[0] and chapters[1] are both indexed below, so licence 2 must have at least two
// chapters.
var chapters = await client.GetChapters(2);
Show("Chapters of licence 2", string.Join(", ", chapters.Select(c => c.Title + (c.IsLimited ? " (limité)" : ""))));
var questions = await client.GetQuestionsByChapter(chapters[0].Id);
// First throws InvalidOperationException if the first question has no answer marked right, and
// questions[0] needs a non-empty list.
Show($"Questions of '{chapters[0].Title}'", $"{questions.Count}, first: {questions[0].Title} -> {questions[0].Answers.First(a => a.IsRight).Entitled}");
Show("Questions of licence 1 (chapters with questions)", (await client.GetChaptersWithQuestions(1)).Sum(c => c.Questions.Count));
Show("Priorities questions", (await client.GetPrioritiesQuestions()).Count);
Show("Syntheses of licence 2", (await client.GetSyntheses(2)).Count);
// The range throws if the synthesis content is shorter than 90 characters.
Show("Synthesis", (await client.GetSynthesisByChapter(chapters[0].Id)).Content[..90] + "...");
var sign = await client.GetTrafficSign(3);
Show("Traffic sign 3", $"{sign.Code} {sign.Title} {sign.PictureUrl}");

Console.WriteLine("== Bookmarks, plans, access");
Show("Bookmark added", await client.AddBookmark(new BookmarksDto { ChapterId = chapters[1].Id, LevelId = BookmarkLevel.BookmarkLevelToWork }));
Show("Bookmarks", string.Join(", ", (await client.GetBookmarks(2)).Select(b => $"{b.ChapterTitle}: {b.Level}")));
var plans = await client.GetPaymentPlans();
Show("Plans", string.Join(", ", plans.Select(p => $"{p.Id} {p.Name} {p.NbrOfDays} j {p.Price} EUR")));
// plans[1] is the second plan returned, so at least two plans are needed.
Show("Access by plan without a store transaction", await client.SubscribeToPremiumAccess(plans[1]));
Show("Access with a start date, nothing bought", await client.ResubscribeToPremiumAccess(new UserAccessDto { StartDate = DateTime.Today, PaymentPlansId = plans[1].Id }));

Console.WriteLine("== Server-side series");
// The exam series is kept because it is read, answered and finished further down.
var exam = await client.StartSimulator(SimulatorTypeDto.Examen, 2);
// The array initializer awaits each start before evaluating the next, so these series are started
// one after another in the listed order. The exam is already started, and Priorities takes no
// entity id.
foreach (var s in new[] { exam, await client.StartSimulator(SimulatorTypeDto.Exercice, chapters[0].Id), await client.StartQuickTestSimulator(2, 5), await client.StartSimulator(SimulatorTypeDto.Priorities),
    await client.StartSimulator(SimulatorTypeDto.Smart, 2), await client.StartDailyTestSimulator(2), await client.StartUltimateExamSimulator(2) })
    Show($"Started {s.SimulatorType}", $"series {s.Id}, {s.Questions.Count} questions");
// Index 0 is the first question of the series.
Show("Question 1 of the exam", (await client.GetQuestionFromSimulator(exam.Id, 0)).Title);
for (int i = 0; i < exam.Questions.Count; i++)
{
    var q = exam.Questions[i];
    // i % 8 != 0 selects the right answer, except at i = 0, 8, 16 and so on, where the answer
    // whose IsRight is false is taken. For 40 questions, indices 0, 8, 16, 24 and 32 are answered
    // wrong, giving 5 errors. First throws if a question has no answer of the needed kind.
    var r = await client.PostAnswer(new AnswerLogDto { SimulatorId = exam.Id, QuestionId = q.Id, AnswerId = q.Answers.First(a => a.IsRight == (i % 8 != 0)).Id });
    // Only the first two replies are printed.
    if (i < 2) Show($"Answer {i + 1}", $"right {r.IsRight}: {r.AnswerInfo}");
}
// The result is read before the series is finished; the next call replaces it with the result
// after finishing.
var result = await client.GetSimulatorResult(exam.Id);
Show("Result", $"{result.Score}/{result.NbrOfQuestions}, finished {result.IsFinished}");
result = await client.FinishSimulatorAndSendResults(exam);
// The colon in mm\:ss must be escaped for a TimeSpan custom format, which would otherwise throw
// FormatException; whole hours are not shown.
Show("Finished", $"{result.Title} {result.Subtitle}, {result.NbrOfErrors} errors, {result.Duration:mm\\:ss}, chapters: {string.Join(", ", result.Details.Select(d => $"{d.Chapter} {d.AverageScore}%"))}");
// The log is built on the client: it marks every answer as given and right, and dates the series
// from five minutes ago to now.
Show("Simulator log sent", await client.AddSimulatorLog(new SimulatorLogDto
{
    SimulatorType = SimulatorTypeDto.Exercice, EntityId = chapters[0].Id, Score = 15, NbrOfQuestions = 15, IsASuccess = true, IsFinished = true, StartDate = DateTime.Now.AddMinutes(-5), EndDate = DateTime.Now,
    AnswerLogs = questions.Select(q => new AnswerLogDto { QuestionId = q.Id, ChapterId = q.ChapterID, AnswerId = q.Answers.First(a => a.IsRight).Id, IsRight = true, HasBeenGiven = true, Date = DateTime.Now }).ToList()
}));
var history = await client.GetSimulatorsHistory(SimulatorTypeDto.Examen);
Show("Exam history", $"{history.Count} exam(s), average {history.AverageScore}, {history.NbrOfSuccess} success(es)");
Show("Chapter results", string.Join(", ", (await client.GetChapterResults(2)).Select(c => $"{c.ChapterTitle} {c.Count}x {c.AverageScore}%")));
Show("Progress score", await client.GetProgressScore());
Show("Smart exam availability %", await client.GetSmartExamAvailability());
Show("Smart exam available (licence 2)", await client.CheckSmartExamAvailability(2));
Show("Ultimate questions not seen yet", (await client.GetUltimateQuestions(2)).Count);
Show("Traffic-signs game", string.Join(" ", (await client.StartTrafficSignsGame()).Select(t => t.Code)));

Console.WriteLine("== Bot profiles, chatbot");
Show("Bot profile linked", await client.LinkUserBotProfile(new UserBotProfileDto { ConversationId = $"conv-{n}", AccessToken = token }));
var bot = await client.GetUserBotPofileByConversationId($"conv-{n}");
// The range throws if UserId is shorter than eight characters.
Show("By conversation", $"user {bot.UserId[..8]}..., licence {bot.LicenceId}");
Show("By user", (await client.GetUserBotPofileByUserId(bot.UserId)).ConversationId);
Show("Preferences", await client.UpdateUserBotPreferences(new UserBotProfileDto { ConversationId = bot.ConversationId, LicenceId = 3 }));
// FromHours(18) is printed further down as 18:00:00.
Show("Daily test", await client.UpdateUserBotDailyTestPreferences(new UserBotProfileDto { ConversationId = bot.ConversationId, IsWithDailyTest = true, DailyTestHour = TimeSpan.FromHours(18) }));
Show("Conversation reference", await client.UpdateUserBotConversationReference(new UserBotProfileDto { ConversationId = bot.ConversationId, ConversationReference = "ref-" + n }));
// The listing shows the licence, daily-test and reference values set by the three updates above.
Show("Profiles", string.Join("; ", (await client.GetUserBotPofiles()).Select(b => $"{b.ConversationId} licence {b.LicenceId} daily {b.IsWithDailyTest} at {b.DailyTestHour} ref {b.ConversationReference}")));
Show("Chatbot", (await client.GetChatbotResponseAsync(new ChatbotRequestDto { Question = "Quelle vitesse maximale pour une moto sur autoroute ?" }, token)).output);
Show("Chatbot, no match", (await client.GetChatbotResponseAsync(new ChatbotRequestDto { Question = "Bonjour !" }, token)).output);
