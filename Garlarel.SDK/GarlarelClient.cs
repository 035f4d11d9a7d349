/*
 * Wraps a remote HTTP API for accounts, licence categories, chapters, questions, simulators and
 * chat-bot profiles in one class that holds a single HttpClient. Every call goes through that
 * shared client, so its base address, its optional Language header and its bearer token apply to
 * all requests. SetAuthorizationHeader must therefore run before calls that need a signed-in user;
 * GetChatbotResponseAsync is the one method that sets the token itself. Requests take one of two
 * routes. Most build a GarlarelRequest from the client, verb, path and shared serializer, chain
 * content and options onto it, and await SendAsync. The rest call the client directly, read the
 * body as a string and deserialize it with JsonConvert, usually returning a new empty object if
 * anything throws.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Garlarel.SDK.Models;
using Newtonsoft.Json;
using static System.String;

namespace Garlarel.SDK
{
    /// <summary>
    /// Client for the API. It keeps no per-call state of its own, so all lasting state lives in the
    /// HttpClient's default headers and base address.
    /// </summary>
    public class GarlarelClient
    {
        /// <summary>
        /// Public and settable. Assigning a different client changes where every later call goes
        /// and which headers it carries, because no method caches the client.
        /// </summary>
        public HttpClient HttpClient { get; set; }

        private string _prodEnvironnementAdresse = "https://api-prod.example";
        private string _devEnvironnementAdresse = "https://api-dev.example";

        /// <summary>
        /// One serializer instance, passed to every GarlarelRequest built here, rather than a new
        /// one for each request.
        /// </summary>
        private readonly JsonSerializer _jsonSerializer = new JsonSerializer();

        /// <summary>
        /// An empty language, which is the default, adds no Language header, so the server receives
        /// requests without one.
        /// </summary>
        public GarlarelClient(string language = "")
        {
            // The base address is read once, here. It comes from the GARLAREL_API_URL environment
            // variable, or from the production field when that variable is unset, so changing the
            // variable later has no effect on this instance.
            HttpClient = new HttpClient
            {
                MaxResponseContentBufferSize = 256000, 
                BaseAddress = new Uri(Environment.GetEnvironmentVariable("GARLAREL_API_URL") ?? _prodEnvironnementAdresse)
            };
            if (language != "")
            {
                HttpClient.DefaultRequestHeaders.Add("Language", language);
            }
        }


        /// <summary>
        /// Replaces the token on the shared client. The new value stays on every later request
        /// until this method runs again or ClearAuthorizationHeader is called.
        /// </summary>
        public void SetAuthorizationHeader(string accessToken)
        {
            // Removes a custom header literally named "Bearer", if one exists, before the standard
            // Authorization header is set. This keeps a header of that name from travelling
            // alongside the token.
            if (HttpClient.DefaultRequestHeaders.Contains("Bearer"))
                HttpClient.DefaultRequestHeaders.Remove("Bearer");

            HttpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
        }

        /// <summary>
        /// Removes both the custom "Bearer" header and the Authorization header, so later calls go
        /// out without credentials.
        /// </summary>
        public void ClearAuthorizationHeader()
        {
            HttpClient.DefaultRequestHeaders.Remove("Bearer");
            HttpClient.DefaultRequestHeaders.Authorization = null;
        }

        /// <summary>
        /// Fetches the signed-in user's profile and fills in the expiration date on the client
        /// side.
        /// </summary>
        public async Task<UserProfile> GetUserProfile()
        {
            var request = 
                new GarlarelRequest(HttpClient, HttpMethod.Get, "/api/Account/UserInfo", _jsonSerializer);

            var profile = await request.SendAsync<UserProfile>();
            // The date is computed from this machine's local clock, not supplied by the server.
            // For example, RemainingDays of 30 read at noon gives noon thirty days later. A null
            // profile is returned unchanged.
            if (profile != null)
                profile.PremiumExpirationDate = DateTime.Now.AddDays(profile.RemainingDays);

            return profile;
        }
        /// <summary>
        /// Sends an OAuth-style password grant as a form-urlencoded body. The task from SendAsync
        /// is returned directly, without awaiting it here.
        /// </summary>
        public Task<Token> GetUserToken(string userName, string password)
        {

            var credentials = new[] {
                new KeyValuePair<string, string>("username", userName),
                new KeyValuePair<string, string>("password", password),
                new KeyValuePair<string, string>("grant_type", "password")
            };

            var request = 
                new GarlarelRequest(HttpClient, HttpMethod.Post, "/Token", _jsonSerializer);

            return
                request
                .WithContent(new FormUrlEncodedContent(credentials))
                .SendAsync<Token>();
        }

        /// <summary>
        /// Exchanges an external access code for a login response. The anonymous object is
        /// serialized with its property names exactly as written, so those names form the JSON
        /// contract, and the provider string is fixed.
        /// </summary>
        public Task<SocialLoginResponse> GetUserTokenByGoogleLogin(string googleAccessCode, string platform)
        {
            var content = JsonConvert.SerializeObject(new
            {
                externalAccessToken = googleAccessCode,
                provider = "Google",
                platform = platform
            });

            var request = 
                new GarlarelRequest(HttpClient, HttpMethod.Post, "/api/Account/SocialNetworkLogin", _jsonSerializer);

            return
                request
                    .WithContent(new StringContent(content, Encoding.UTF8, "application/json"))
                    .WithFallbackValue(new SocialLoginResponse())
                    .SendAsync<SocialLoginResponse>();
        }

        /// <summary>
        /// Convenience overload that sends PlatformOrigin.Unknown as the platform.
        /// </summary>
        public Task<bool> Register(string email, string password, string confirmPassword, bool isAnonymous = false)
            => Register(email, password, confirmPassword, PlatformOrigin.Unknown, isAnonymous);

        /// <summary>
        /// Posts the registration DTO as UTF-8 JSON. The boolean result depends on the request
        /// being set to check only the status code, not on a body.
        /// </summary>
        public Task<bool> Register(string email, string password, string confirmPassword, PlatformOrigin platform, bool isAnonymous = false)
        {
            var register = new RegisterDto
            {
                Email = email,
                Password = password,
                ConfirmPassword = confirmPassword,
                IsAnonymous = isAnonymous,
                Platform = platform
            };

            var content = JsonConvert.SerializeObject(register);

            var request =
                new GarlarelRequest(HttpClient, HttpMethod.Post, "/api/Account/Register", _jsonSerializer);

            return 
                request
                .WithContent(new StringContent(content, Encoding.UTF8, "application/json"))
                .OnlyCheckIfSuccessfulStatusCode()
                .SendAsync<bool>();
        }
        /// <summary>
        /// Posts the anonymous-account DTO, which carries the old password together with the new
        /// password and its confirmation.
        /// </summary>
        public Task<bool> RegisterAnonymous(string email, string oldPassword, string password, string confirmPassword)
        {
            var register = new RegisterAnonymousDto
            {
                Email = email,
                OldPassword = oldPassword,
                Password = password,
                ConfirmPassword = confirmPassword
            };

            var content = JsonConvert.SerializeObject(register);

            var request =
                new GarlarelRequest(HttpClient, HttpMethod.Post, "/api/Account/RegisterAnonymous", _jsonSerializer);

            return
                request
                .WithContent(new StringContent(content, Encoding.UTF8, "application/json"))
                .OnlyCheckIfSuccessfulStatusCode()
                .SendAsync<bool>();
        }
        /// <summary>
        /// Posts the payment plan itself as the body and sends no platform query parameter.
        /// </summary>
        public Task<bool> SubscribeToPremiumAccess(PaymentPlanDto paymentPlan)
        {
            var access = JsonConvert.SerializeObject(paymentPlan);

            var request =
                new GarlarelRequest(HttpClient, HttpMethod.Post, "/api/account/AccessByPaymentPlan", _jsonSerializer);

            return
                request
                .WithContent(new StringContent(access, Encoding.UTF8, "application/json"))
                .OnlyCheckIfSuccessfulStatusCode()
                .SendAsync<bool>();
        }
        /// <summary>
        /// The enum is interpolated by name. For example, PlatformOrigin.Unknown produces
        /// "?platform=Unknown", so renaming an enum member changes the query the server receives.
        /// </summary>
        public Task<bool> SubscribeToPremiumAccess(UserAccessRequestDto accessRequest, PlatformOrigin platform)
        {
            var access = JsonConvert.SerializeObject(accessRequest);

            var request =
                new GarlarelRequest(HttpClient, HttpMethod.Post, $"/api/account/AccessByPaymentPlan?platform={platform}", _jsonSerializer);

            return
                request
                .WithContent(new StringContent(access, Encoding.UTF8, "application/json"))
                .OnlyCheckIfSuccessfulStatusCode()
                .SendAsync<bool>();
        }
        /// <summary>
        /// Posts the chosen licence category. Only the success status is reported back.
        /// </summary>
        public Task<bool> SetCurrentLicenceCategory(LicenceCategoryDto licence)
        {
            var content = JsonConvert.SerializeObject(licence);

            var request =
                new GarlarelRequest(HttpClient, HttpMethod.Post, "/api/Account/CurrentLicenceCategory", _jsonSerializer);

            return
                request
                .WithContent(new StringContent(content, Encoding.UTF8, "application/json"))
                .OnlyCheckIfSuccessfulStatusCode()
                .SendAsync<bool>();
        }
        /// <summary>
        /// Posts to the start-date endpoint rather than the payment-plan endpoint, sending a
        /// UserAccessDto.
        /// </summary>
        public Task<bool> ResubscribeToPremiumAccess(UserAccessDto access)
        {
            var serializedAccess = JsonConvert.SerializeObject(access);

            var request =
                new GarlarelRequest(HttpClient, HttpMethod.Post, "/api/account/AccessWithStartDate", _jsonSerializer);

            return
                request
                .WithContent(new StringContent(serializedAccess, Encoding.UTF8, "application/json"))
                .OnlyCheckIfSuccessfulStatusCode()
                .SendAsync<bool>();
        }

        /// <summary>
        /// Calls the client directly. The body is deserialized without checking the status code, so
        /// an error response is parsed as JSON. Any exception, whether from the network, the size
        /// limit or invalid JSON, yields an empty list.
        /// </summary>
        public async Task<List<LicenceCategoryDto>> GetLicences()
        {
            try
            {
                var response = await HttpClient.GetAsync("/api/exams");
                var content = await response.Content.ReadAsStringAsync();

                return JsonConvert.DeserializeObject<List<LicenceCategoryDto>>(content);
            }
            catch (Exception)
            {
                return new List<LicenceCategoryDto>();
            }
            
        }
        /// <summary>
        /// Uses the same endpoint as GetLicences, but goes through GarlarelRequest with an empty
        /// list as its fallback value instead of a local try/catch.
        /// </summary>
        public Task<List<LicenceCategoryDto>> GetLicencesForMobile()
        {
            var request = new GarlarelRequest(HttpClient, HttpMethod.Get, "/api/exams", _jsonSerializer);

            return
                request
                    .WithFallbackValue(new List<LicenceCategoryDto>())
                    .SendAsync<List<LicenceCategoryDto>>();
        }
        /// <summary>
        /// The chapter id becomes a path segment, so chapter 7 requests
        /// "/api/chapters/7/questions".
        /// </summary>
        public Task<List<QuestionDto>> GetQuestionsByChapter(int chapterId)
        {
            var request = new GarlarelRequest(HttpClient, HttpMethod.Get, $"/api/chapters/{chapterId}/questions", _jsonSerializer);

            return
                request
                    .WithFallbackValue(new List<QuestionDto>())
                    .SendAsync<List<QuestionDto>>();
        }
        /// <summary>
        /// This path has no leading slash, so it resolves against the base address's path rather
        /// than its root. The two give the same URL only when the base address has no path.
        /// </summary>
        public Task<List<QuestionDto>> GetPrioritiesQuestions()
        {
            var request = new GarlarelRequest(HttpClient, HttpMethod.Get, "api/chapters/priorities/questions", _jsonSerializer);

            return
                request
                    .WithFallbackValue(new List<QuestionDto>())
                    .SendAsync<List<QuestionDto>>();
        }

        /// <summary>
        /// Makes one request for the chapters, then one request per chapter, one after another.
        /// Five chapters cost six calls. Any exception discards chapters that were already filled
        /// and returns an empty list.
        /// </summary>
        public async Task<List<ChapterDto>> GetChaptersWithQuestions(int licenceId)
        {
            try
            {
                var chapters = await GetChapters(licenceId);
            
                foreach (var chapter in chapters)
                {
                    // Each awaited call finishes before the next starts, so total time grows with
                    // the number of chapters.
                    chapter.Questions = await GetQuestionsByChapter(chapter.Id);
                }
            
                return chapters; 
            }
            catch (Exception)
            {
                return new List<ChapterDto>();
            }
            
        }
        /// <summary>
        /// Returns chapters without their questions; GetChaptersWithQuestions fills those in.
        /// </summary>
        public Task<List<ChapterDto>> GetChapters(int licenceId)
        {
            var request = new GarlarelRequest(HttpClient, HttpMethod.Get, $"/api/exams/{licenceId}/chapters", _jsonSerializer);

            return
                request
                    .WithFallbackValue(new List<ChapterDto>())
                    .SendAsync<List<ChapterDto>>();
        }
        /// <summary>
        /// Returns ChapterDto items from the syntheses route, keyed by licence id.
        /// </summary>
        public Task<List<ChapterDto>> GetSyntheses(int licenceId)
        {
            var request = new GarlarelRequest(HttpClient, HttpMethod.Get, $"/api/syntheses/{licenceId}/chapters", _jsonSerializer);

            return
                request
                    .WithFallbackValue(new List<ChapterDto>())
                    .SendAsync<List<ChapterDto>>();
        }
        /// <summary>
        /// Fetches one traffic sign by id, with a new TrafficSignsDto as the fallback value.
        /// </summary>
        public Task<TrafficSignsDto> GetTrafficSign(int trafficSignId)
        {
            var request = new GarlarelRequest(HttpClient, HttpMethod.Get, $"/api/trafficsigns/{trafficSignId}", _jsonSerializer);

            return
                request
                    .WithFallbackValue(new TrafficSignsDto())
                    .SendAsync<TrafficSignsDto>();
        }

        /// <summary>
        /// Fetches the synthesis attached to one chapter.
        /// </summary>
        public Task<SynthesisDto> GetSynthesisByChapter(int idChapter)
        {
            var request = new GarlarelRequest(HttpClient, HttpMethod.Get, $"/api/chapters/{idChapter}/synthesis", _jsonSerializer);

            return
                request
                    .WithFallbackValue(new SynthesisDto())
                    .SendAsync<SynthesisDto>();
        }

        /// <summary>
        /// Lists bookmarks under a licence id.
        /// </summary>
        public Task<List<BookmarksDto>> GetBookmarks(int licenceId)
        {
            var request = new GarlarelRequest(HttpClient, HttpMethod.Get, $"/api/licences/{licenceId}/bookmarks", _jsonSerializer);

            return
                request
                    .WithFallbackValue(new List<BookmarksDto>())
                    .SendAsync<List<BookmarksDto>>();
        }

        /// <summary>
        /// Posts one bookmark. The result reflects only the request's success status.
        /// </summary>
        public Task<bool> AddBookmark(BookmarksDto bookmark)
        {
            var content = JsonConvert.SerializeObject(bookmark);

            var request =
                new GarlarelRequest(HttpClient, HttpMethod.Post, "/api/chapters/bookmark", _jsonSerializer);

            return
                request
                .WithContent(new StringContent(content, Encoding.UTF8, "application/json"))
                .OnlyCheckIfSuccessfulStatusCode()
                .SendAsync<bool>();
        }
        /// <summary>
        /// Lists the available payment plans, with an empty list as the fallback value.
        /// </summary>
        public Task<List<PaymentPlanDto>> GetPaymentPlans()
        {
            var request = new GarlarelRequest(HttpClient, HttpMethod.Get, "/api/payment/plans", _jsonSerializer);

            return
                request
                    .WithFallbackValue(new List<PaymentPlanDto>())
                    .SendAsync<List<PaymentPlanDto>>();
        }
        /// <summary>
        /// The enum is interpolated by name into a path without a leading slash. For example,
        /// Examen gives "api/simulators/Examen/results", resolved relative to the base address's
        /// path.
        /// </summary>
        public Task<SimulatorsHistoryDto> GetSimulatorsHistory(SimulatorTypeDto type)
        {
            var request = new GarlarelRequest(HttpClient, HttpMethod.Get, $"api/simulators/{type}/results", _jsonSerializer);

            return
                request
                    .WithFallbackValue(new SimulatorsHistoryDto())
                    .SendAsync<SimulatorsHistoryDto>();
        }
        /// <summary>
        /// Maps a simulator type to its start method. entityId is a licence id for exam and smart,
        /// a chapter id for exercise, and is ignored for priorities.
        /// </summary>
        public async Task<SimulatorDto> StartSimulator(SimulatorTypeDto type, int entityId = 0)
        {
            // Types without a case, such as quick test, ultimate or daily test, fall through the
            // switch and return this new, empty SimulatorDto without making any request.
            var simulatorResult = new SimulatorDto();

            switch (type)
            {
                case SimulatorTypeDto.Examen:
                    simulatorResult = await StartExamSimulator(entityId);
                    break;
                case SimulatorTypeDto.Exercice:
                    simulatorResult = await StartExerciceSimulator(entityId);
                    break;
                case SimulatorTypeDto.Smart:
                    simulatorResult = await StartSmartExamSimulator(entityId);
                    break;
                case SimulatorTypeDto.Priorities:
                    simulatorResult = await StartPrioritiesSimulator();
                    break;
            }

            return simulatorResult;
        }

        /// <summary>
        /// The remaining start methods share one pattern. They GET, read the body whatever the
        /// status, deserialize it, and return a new empty DTO on any exception.
        /// </summary>
        public async Task<SimulatorDto> StartExamSimulator(int licenceId)
        {
            try
            {
                var response = await HttpClient.GetAsync($"/api/simulators/start/exam/{licenceId}");
                var content = await response.Content.ReadAsStringAsync();

                return JsonConvert.DeserializeObject<SimulatorDto>(content);
            }
            catch (Exception)
            {
                return new SimulatorDto();
            }
            
        }
        public async Task<SimulatorDto> StartExerciceSimulator(int chapterId)
        {
            try
            {
                var response = await HttpClient.GetAsync($"/api/simulators/start/exercice/{chapterId}");
                var content = await response.Content.ReadAsStringAsync();

                return JsonConvert.DeserializeObject<SimulatorDto>(content);
            }
            catch (Exception )
            {
                return new SimulatorDto();
            }
            
        }
        /// <summary>
        /// Both values become path segments. Licence 3 with 20 questions requests
        /// "/api/simulators/start/quicktest/3/20".
        /// </summary>
        public async Task<SimulatorDto> StartQuickTestSimulator(int licenceId, int nbrOfQuestions)
        {
            try
            {
                var response = await HttpClient.GetAsync($"/api/simulators/start/quicktest/{licenceId}/{nbrOfQuestions}");
                var content = await response.Content.ReadAsStringAsync();

                return JsonConvert.DeserializeObject<SimulatorDto>(content);
            }
            catch (Exception)
            {
                return new SimulatorDto();
            }
        }
        /// <summary>
        /// Takes no id, so the server decides which questions are priorities.
        /// </summary>
        public async Task<SimulatorDto> StartPrioritiesSimulator()
        {
            try
            {
                var response = await HttpClient.GetAsync("/api/simulators/start/priorities");
                var content = await response.Content.ReadAsStringAsync();

                return JsonConvert.DeserializeObject<SimulatorDto>(content);
            }
            catch (Exception)
            {
                return new SimulatorDto();
            }
        }
        /// <summary>
        /// Starts the smart exam for a licence. CheckSmartExamAvailability queries the related test
        /// route.
        /// </summary>
        public async Task<SimulatorDto> StartSmartExamSimulator(int licenceId)
        {
            try
            {
                var response = await HttpClient.GetAsync($"/api/simulators/start/smart/{licenceId}");
                var content = await response.Content.ReadAsStringAsync();

                return JsonConvert.DeserializeObject<SimulatorDto>(content);
            }
            catch (Exception )
            {
                return new SimulatorDto();
            }
            
        }
        /// <summary>
        /// Starts the ultimate exam for a licence. GetUltimateQuestions fetches its question list
        /// separately.
        /// </summary>
        public async Task<SimulatorDto> StartUltimateExamSimulator(int licenceId)
        {
            try
            {
                var response = await HttpClient.GetAsync($"/api/simulators/start/ultimate/{licenceId}");
                var content = await response.Content.ReadAsStringAsync();

                return JsonConvert.DeserializeObject<SimulatorDto>(content);
            }
            catch (Exception)
            {
                return new SimulatorDto();
            }
        }
        /// <summary>
        /// Goes through GarlarelRequest with an empty list as the fallback value, unlike the start
        /// methods around it.
        /// </summary>
        public Task<List<QuestionDto>> GetUltimateQuestions(int licenceId)
        {
            var request = new GarlarelRequest(HttpClient, HttpMethod.Get, $"/api/exams/{licenceId}/questions/ultimate", _jsonSerializer);

            return
                request
                    .WithFallbackValue(new List<QuestionDto>())
                    .SendAsync<List<QuestionDto>>();
        }
        /// <summary>
        /// Has no try/catch, so network failures propagate to the caller. A non-success status
        /// returns an empty list without reading the body.
        /// </summary>
        public async Task<List<TrafficSignsDto>> StartTrafficSignsGame()
        {
            var signs = new List<TrafficSignsDto>();

            var response = await HttpClient.GetAsync("/api/trafficsigns/game");

            if (response.IsSuccessStatusCode)
            {
                signs = JsonConvert.DeserializeObject<List<TrafficSignsDto>>(await response.Content.ReadAsStringAsync()); 
            }

            return signs; 
        }
        /// <summary>
        /// Starts the daily test for a licence and follows the same try/catch pattern as the other
        /// start methods.
        /// </summary>
        public async Task<SimulatorDto> StartDailyTestSimulator(int licenceId)
        {
            try
            {
                var response = await HttpClient.GetAsync($"/api/simulators/start/dailytest/{licenceId}");
                var content = await response.Content.ReadAsStringAsync();

                return JsonConvert.DeserializeObject<SimulatorDto>(content);
            }
            catch (Exception)
            {
                return new SimulatorDto();
            }
        }
        /// <summary>
        /// Fetches one question of a running simulator by its index. Which index refers to the
        /// first question is set by the server.
        /// </summary>
        public async Task<QuestionDto> GetQuestionFromSimulator(int simulatorId, int index)
        {
            try
            {
                var response = await HttpClient.GetAsync($"/api/simulators/{simulatorId}/Questions/{index}");
                var content = await response.Content.ReadAsStringAsync();

                return JsonConvert.DeserializeObject<QuestionDto>(content);
            }
            catch (Exception )
            {
                return new QuestionDto();
            }
            
        }

        /// <summary>
        /// Has no try/catch, so transport errors reach the caller. A non-success status returns the
        /// new, empty AnswerResultDto created above.
        /// </summary>
        public async Task<AnswerResultDto> PostAnswer(AnswerLogDto message)
        {
            var result = new AnswerResultDto();

            var content = new StringContent(JsonConvert.SerializeObject(message));
            // The content type is set after construction. StringContent built without a media type
            // defaults to text/plain.
            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

            var response = await HttpClient.PostAsync("/api/simulators/answer", content);

            if (response.IsSuccessStatusCode)
            {
                result = JsonConvert.DeserializeObject<AnswerResultDto>(await response.Content.ReadAsStringAsync());
            }

            return result;
        }
        /// <summary>
        /// Reads the stored result of a simulator by id. On any exception it returns an empty
        /// result DTO.
        /// </summary>
        public async Task<SimulatorResultDto> GetSimulatorResult(int simulatorId)
        {
            try
            {
                var response = await HttpClient.GetAsync($"/api/simulators/results/{simulatorId}");
                var content = await response.Content.ReadAsStringAsync();

                return JsonConvert.DeserializeObject<SimulatorResultDto>(content);
            }
            catch (Exception )
            {
                return new SimulatorResultDto();
            }
            
        }
        /// <summary>
        /// Sends the whole simulator object in one POST and parses the returned result. The bare
        /// catch turns every exception, including serialization of the argument, into an empty
        /// result.
        /// </summary>
        public async Task<SimulatorResultDto> FinishSimulatorAndSendResults(SimulatorDto simulator)
        {
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(simulator));
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                var response = await HttpClient.PostAsync("/api/simulators/finish/all", content);
                var returnContent = await response.Content.ReadAsStringAsync();

                return JsonConvert.DeserializeObject<SimulatorResultDto>(returnContent);
            }
            catch
            {
                return new SimulatorResultDto();
            }   
        }

        /// <summary>
        /// Posts a simulator log entry, giving the request false as its fallback value.
        /// </summary>
        public Task<bool> AddSimulatorLog(SimulatorLogDto simulatorLog)
        {
            var content = JsonConvert.SerializeObject(simulatorLog);

            var request =
                new GarlarelRequest(HttpClient, HttpMethod.Post, "api/simulators/simulatorLog", _jsonSerializer);

            return
                request
                .WithContent(new StringContent(content, Encoding.UTF8, "application/json"))
                .WithFallbackValue(false)
                .SendAsync<bool>();
        }
        /// <summary>
        /// GETs a boolean for the licence, with false as the fallback value.
        /// </summary>
        public Task<bool> CheckSmartExamAvailability(int licenceId)
        {
            var request = new GarlarelRequest(HttpClient, HttpMethod.Get, $"/api/simulators/test/smart/{licenceId}", _jsonSerializer);

            return
                request
                    .WithFallbackValue(false)
                    .SendAsync<bool>();
        }
        /// <summary>
        /// Expects a bare integer body, with 0 as the fallback value. A failed call therefore
        /// cannot be told apart from a real score of 0.
        /// </summary>
        public Task<int> GetProgressScore()
        {
            var request = new GarlarelRequest(HttpClient, HttpMethod.Get, "/api/simulators/progress/score", _jsonSerializer);

            return
                request
                    .WithFallbackValue(0)
                    .SendAsync<int>();
        }
        /// <summary>
        /// Returns an integer rather than a boolean, again with 0 as the fallback value.
        /// </summary>
        public Task<int> GetSmartExamAvailability()
        {
            var request = new GarlarelRequest(HttpClient, HttpMethod.Get, "/api/simulators/smart/availability", _jsonSerializer);

            return
                request
                    .WithFallbackValue(0)
                    .SendAsync<int>();
        }
        /// <summary>
        /// This overload carries no licence id, so the server selects which results to return.
        /// </summary>
        public Task<List<ChapterResultDto>> GetChapterResults()
        {
            var request = new GarlarelRequest(HttpClient, HttpMethod.Get, "/api/simulators/chapters/results", _jsonSerializer);

            return
                request
                    .WithFallbackValue(new List<ChapterResultDto>())
                    .SendAsync<List<ChapterResultDto>>();
        }
        /// <summary>
        /// Same as the overload above, but the licence id is added as a path segment.
        /// </summary>
        public Task<List<ChapterResultDto>> GetChapterResults(int licenceId)
        {
            var request = new GarlarelRequest(HttpClient, HttpMethod.Get, $"/api/simulators/chapters/results/{licenceId}", _jsonSerializer);

            return
                request
                    .WithFallbackValue(new List<ChapterResultDto>())
                    .SendAsync<List<ChapterResultDto>>();
        }
        /// <summary>
        /// Returns only whether the status was successful. Transport errors are not caught and
        /// reach the caller.
        /// </summary>
        public async Task<bool> LinkUserBotProfile(UserBotProfileDto message)
        {
            var content = new StringContent(JsonConvert.SerializeObject(message));
            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

            var response = await HttpClient.PostAsync("/api/Account/LinkUserBotProfile", content);

            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// EscapeDataString keeps the id inside one path segment. For example, "a/b" becomes
        /// "a%2Fb" rather than adding another segment.
        /// </summary>
        public async Task<UserBotProfileDto> GetUserBotPofileByConversationId(string conversationId)
        {
            try
            {
                var response = await HttpClient.GetAsync("/api/Account/UserBotProfile/" + Uri.EscapeDataString(conversationId));
                var content = await response.Content.ReadAsStringAsync();

                return JsonConvert.DeserializeObject<UserBotProfileDto>(content);
            }
            catch (Exception)
            {
                return new UserBotProfileDto();
            }
        }
        /// <summary>
        /// Lists all bot profiles. On any exception it returns an empty list.
        /// </summary>
        public async Task<List<UserBotProfileDto>> GetUserBotPofiles()
        {
            try
            {
                var response = await HttpClient.GetAsync("/api/Account/UserBotProfiles");
                var content = await response.Content.ReadAsStringAsync();

                return JsonConvert.DeserializeObject<List<UserBotProfileDto>>(content);
            }
            catch (Exception)
            {
                return new List<UserBotProfileDto>();
            }
        }
        /// <summary>
        /// The user id is concatenated as given, without escaping, so it must already be a valid
        /// single path segment.
        /// </summary>
        public async Task<UserBotProfileDto> GetUserBotPofileByUserId(string userId)
        {
            try
            {
                var response = await HttpClient.GetAsync($"/api/Account/Users/" + userId + "/UserBotProfile");
                var content = await response.Content.ReadAsStringAsync();

                return JsonConvert.DeserializeObject<UserBotProfileDto>(content);
            }
            catch (Exception)
            {
                return new UserBotProfileDto();
            }
        }
        /// <summary>
        /// Posts the profile to the preferences route and reports only the status outcome.
        /// </summary>
        public async Task<bool> UpdateUserBotPreferences(UserBotProfileDto profile)
        {
            var content = new StringContent(JsonConvert.SerializeObject(profile));
            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

            var response = await HttpClient.PostAsync("/api/Account/UserBotPreferences", content);

            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// Same shape as UpdateUserBotPreferences, but sent to the daily-test preferences route.
        /// </summary>
        public async Task<bool> UpdateUserBotDailyTestPreferences(UserBotProfileDto profile)
        {
            var content = new StringContent(JsonConvert.SerializeObject(profile));
            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

            var response = await HttpClient.PostAsync("/api/Account/UserBotDailyTestPreferences", content);

            return response.IsSuccessStatusCode;
        }
        /// <summary>
        /// Puts the token on the shared client before sending. The token therefore stays on every
        /// later request from this instance, not just this one.
        /// </summary>
        public Task<ChatbotResponseDto> GetChatbotResponseAsync(ChatbotRequestDto chatbotRequest, string accessToken)
        {
            SetAuthorizationHeader(accessToken);

            var content = JsonConvert.SerializeObject(chatbotRequest);

            var request =
                new GarlarelRequest(HttpClient, HttpMethod.Post, "/api/chatbot", _jsonSerializer);

            return
                request
                .WithContent(new StringContent(content, Encoding.UTF8, "application/json"))
                .SendAsync<ChatbotResponseDto>();
        }
        /// <summary>
        /// Posts the profile to the conversation-reference route. Only success or failure of the
        /// status is returned.
        /// </summary>
        public async Task<bool> UpdateUserBotConversationReference(UserBotProfileDto profile)
        {
            var content = new StringContent(JsonConvert.SerializeObject(profile));
            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

            var response = await HttpClient.PostAsync("/api/Account/UserBotConversationReference", content);

            return response.IsSuccessStatusCode;
        }

    }
}
