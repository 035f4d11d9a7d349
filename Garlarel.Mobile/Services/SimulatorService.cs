/*
 * Runs one quiz session: it builds a question set for the chosen simulator type, hands out
 * questions one at a time, records each answer, then scores the session and sends a log to the
 * data service. StartSimulator must run first, because it fills the question list and answer logs
 * that every later member reads. GetQuestion and GiveAnswer then run per question, and
 * FinishSimulator computes the result through GetSimulatorResult and GetResultDetails before
 * SendResults posts it. All state lives in instance fields, so one instance holds one session at a
 * time, and a new StartSimulator discards the previous one.
 */
using Garlarel.Mobile.Helpers;
using Garlarel.SDK.Exceptions.Requests;
using Garlarel.SDK.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
namespace Garlarel.Mobile.Services
{
    public class SimulatorService : ISimulatorService
    {
        #region Constants
        // NOMBRE DE QUESTION D'UNE SERIE D'EXCERCICE GARLAREL PAR CHAPITRE
        private const int _nbrOfQuestionsForExercice = 15;
        /// <summary>
        /// Pass mark for a chapter exercise series: 12 correct out of its 15 questions.
        /// </summary>
        private const int _nbrToSucceedForExercice = 12;

        // NOMBRE DE QUESTION D'UNE SERIE D'EXAMEN INTELLIGENT
        private const int _nbrToSucceedForSmart = 21;

        // NOMBRE DE QUESTION D'UNE SERIE D'ENTRAINEMENT DES PRIORITES
        private const int _nbrOfQuestionsForPriorities = 10;
        /// <summary>
        /// Pass mark for a priorities series: 7 correct out of its 10 questions.
        /// </summary>
        private const int _nbrToSucceedForPriorities = 7;
        #endregion

        #region Fields
        /// <summary>
        /// Resolved once from DependencyService in the constructor and used for every load and
        /// save.
        /// </summary>
        private IDataService _dataService;

        /// <summary>
        /// Index of the next question GetQuestion will return; it also counts the questions handed
        /// out so far.
        /// </summary>
        private int _currentIndex;
        private List<QuestionDto> _questions;
        private DateTime _startDate;
        /// <summary>
        /// One log per question, in the same order as _questions, created up front and filled in by
        /// GiveAnswer.
        /// </summary>
        private List<AnswerLogDto> _answerLogs;
        /// <summary>
        /// Set only by FinishSimulator and not cleared by CleanSimulator, so it keeps the previous
        /// session's finish time until the next finish.
        /// </summary>
        private DateTime? _lastFinishDate;
        #endregion

        #region Constructor
        public SimulatorService()
        {
            _dataService = DependencyService.Get<IDataService>();
        }
        #endregion

        #region Properties
        public int QuestionNumber
        {
            get
            {
                // Because GetQuestion increments after reading, this is 1 once the first question
                // has been handed out, giving a 1-based question number.
                return _currentIndex;
            }
        }

        public int NumberOfQuestions
        {
            get
            {
                // Throws when no session has been started or the last start failed, since
                // _questions is then null.
                return _questions.Count();
            }
        }

        public bool IsFinished
        {
            get
            {
                // An empty question set never counts as finished; otherwise the session ends once
                // every question has been handed out, e.g. 40 questions and index 40.
                if (_questions.Count() > 0 && _questions.Count() <= _currentIndex)
                    return true;
                else
                    return false;
            }
        }

        public DateTime? LastFinishDate
        {
            get
            {
                return _lastFinishDate;
            }
        }

        public int EntityId { get; set; }
        public SimulatorTypeDto SimulatorType { get; set; }
        public LicenceCategoryDto Licence { get; set; }
        public UserProfile UserProfile { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// Function to start the Simulator
        /// </summary>
        /// <param name="simulatorType"></param>
        /// <param name="chapterId"></param>
        /// <returns></returns>
        public async Task<bool> StartSimulator(SimulatorTypeDto simulatorType, int chapterId = 0)
        {
            // set simulator type
            SimulatorType = simulatorType;
            // Clears the previous session before loading, so after a failed start the question
            // list and logs stay null.
            CleanSimulator();
            try
            {
                //getting data from DB
                Licence = await _dataService.GetCurrentLicenceCategoryAsync();
                _startDate = DateTime.Now;
                _currentIndex = 0;
                UserProfile = await _dataService.GetUserProfileAsync(false);
                // A non-zero chapter id selects that chapter; otherwise the profile's current
                // category id is used, and it is the category that Examen-style results report as
                // ExamId.
                if (chapterId != 0)
                    EntityId = chapterId;
                else
                    EntityId = UserProfile.CurrentCategoryId;

                // creation random ordered questions
                _questions = await CreateQuestionsSet();
                
                // création des logs de questions
                _answerLogs = new List<AnswerLogDto>();
                // Log numbers are 0-based and follow the order of the questions after selection.
                var questionNumber = 0;
                foreach (var question in _questions)
                    _answerLogs.Add(new AnswerLogDto
                    {
                        QuestionId = question.Id,
                        ChapterId = question.ChapterID,
                        QuestionChapterId = question.QuestionChapterId,
                        Date = DateTime.Now,
                        QuestionNumber = questionNumber++,
                        IsSerious = question.IsSeriousFault,
                        Question = question
                    });
                // fin de la création des logs
                
                return true;
            }
            catch (NoConnectionOnRequestException)
            {
                // no connection
            }
            catch (LostConnectionOnRequestException)
            {
                // Timeout/lost connection
            }
            catch (OperationCanceledException)
            {
                // request aborted user side
            }
            catch (Exception)
            {
                // Only unknown errors show an alert; connection and cancellation failures return
                // false silently.
                await Helpers.Helper.DisplayAlert("Erreur inconnue",
                    "Une erreur inconnue est survenue... Merci de la signaler pour que nous puissions y remédier !");
            }
            return false;
        }

        /// <summary>
        /// get next question and increment index
        /// </summary>
        /// <returns></returns>
        public QuestionDto GetQuestion()
        {
            // Throws once all questions have been handed out; callers should check IsFinished
            // first.
            var question = _questions[_currentIndex];
            _currentIndex++;
            return question;
        }

        /// <summary>
        /// answer a question an update logs
        /// </summary>
        /// <param name="givenAnswer"></param>
        public async Task<AnswerResultDto> GiveAnswer(AnswerDto givenAnswer)
        {
            // Both lookups use the first match by question id, so a question id missing from the
            // session makes the following lines fail.
            var log = _answerLogs.Where(x => x.QuestionId == givenAnswer.QuestionId).FirstOrDefault();
            var question = _questions.Where(x => x.Id == givenAnswer.QuestionId).FirstOrDefault();
            var correctAnswer = question.Answers.Where(x => x.IsRight).FirstOrDefault();
            var isRight = false;
            // A question with no answer flagged as right can never be answered correctly.
            if (correctAnswer != null)
            {
                isRight = givenAnswer.Id == correctAnswer.Id;
            }
            // Answering the same question again overwrites its log, so only the last answer
            // counts.
            log.AnswerId = givenAnswer.Id;
            log.IsRight = isRight;
            log.Date = DateTime.Now;
            log.HasBeenGiven = true;
            return new AnswerResultDto
            {
                AnswerId = log.AnswerId,
                QuestionId = log.QuestionId,
                IsRight = log.IsRight,
                AnswerInfo = question.AnswerInfo
            };
        }

        /// <summary>
        /// finish an exam, set finish date, calculate score and send results 
        /// </summary>
        /// <returns></returns>
        public async Task<SimulatorResultDto> FinishSimulator()
        {
            // The finish date is set before scoring, because GetSimulatorResult computes the
            // duration from it.
            _lastFinishDate = DateTime.Now;
            var result = await GetSimulatorResult();
            // The return value of SendResults is ignored: the result is returned whether or not
            // the upload succeeded.
            await SendResults(result);           
            return result;
        }

        /// <summary>
        /// send simulator results to API 
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        private async Task<bool> SendResults(SimulatorResultDto result)
        {
            try
            {
                // EndDate is taken at send time, so it can be slightly later than the finish date
                // used for the displayed duration.
                var simulatorLog = new SimulatorLogDto
                {
                    SimulatorType = SimulatorType,
                    SimulatorOrigin = SimulatorOriginDto.Mobile,
                    EntityId = EntityId,
                    Score = result.Score,
                    IsASuccess = result.IsASuccess,
                    IsFinished = true,
                    StartDate = _startDate,
                    EndDate = DateTime.Now,
                    NbrOfQuestions = NumberOfQuestions,
                    AnswerLogs = new List<AnswerLogDto>(_answerLogs)
                };
                // Every failure below is swallowed and reported only as false.
                return await _dataService.SaveSimulatorLogAsync(simulatorLog);
            }
            catch (NoConnectionOnRequestException)
            {
                // no connection
            }
            catch (LostConnectionOnRequestException)
            {
                // Timeout/lost connection
            }
            catch (OperationCanceledException)
            {
                // request aborted user side
            }
            catch (Exception)
            {
                // an unknowned error
            }
            return false;
        }

        /// <summary>
        /// Create questions set according to simulator type
        /// </summary>
        /// <returns></returns>
        private async Task<List<QuestionDto>> CreateQuestionsSet()
        {
            var questions = new List<QuestionDto>();
            var questionsAmount = 0;

            // A type not covered here leaves an empty list, so the session has no questions.
            switch (SimulatorType)
            {
                case SimulatorTypeDto.Examen:
                    questions = await _dataService.GetQuestionsAsync();
                    questionsAmount = Licence.NbrQuestions;
                    break;
                case SimulatorTypeDto.Exercice:
                    questions = await _dataService.GetQuestionsByChapterAsync(EntityId);
                    questionsAmount = _nbrOfQuestionsForExercice;
                    break;
                case SimulatorTypeDto.Priorities:
                    questions = await _dataService.GetPrioritiesQuestionsAsync();
                    questionsAmount = _nbrOfQuestionsForPriorities;
                    break;
                case SimulatorTypeDto.Smart:
                    questions = await _dataService.GetSmartExamQuestionsAsync();
                    // Smart and Ultimate keep every question returned, only shuffled.
                    questionsAmount = questions.Count;
                    break;
                case SimulatorTypeDto.Ultimate:
                    questions = await _dataService.GetUltimateExamQuestionsAsync();
                    questionsAmount = questions.Count;
                    break;
            }

            if (questions.Count() > 0)
            {
                //random order
                Random rnd = new Random();

                // Everything except a non-premium Examen is shuffled; a non-premium Examen instead
                // takes evenly spaced questions, which keeps the set the same each time for the
                // same source list.
                if ((UserProfile.IsPremium && (SimulatorType == SimulatorTypeDto.Examen))
                    || SimulatorType != SimulatorTypeDto.Examen)
                    questions = questions.OrderBy(x => rnd.Next()).ToList();
                else
                {
                    var indexList = new List<int>();
                    var newList = new List<QuestionDto>();
                    int startIndex = 0;
                    // Example: 400 questions for an exam of 40 gives a step of 10, selecting
                    // indices 0, 10, and so on up to 390; with only 30 questions the step falls to
                    // 1 and all 30 are taken.
                    int increment = Math.Max(1, questions.Count() / questionsAmount);
                    // on récupère les index de chaque question
                    for (int i = 0; i < Math.Min(questionsAmount, questions.Count()); i++)
                    {
                        indexList.Add(startIndex);
                        startIndex = startIndex + increment;
                    }

                    foreach (var index in indexList)
                    {
                        newList.Add(questions[index]);
                    }
                    questions = newList;
                }

                //take random
                if (questions.Count() > questionsAmount)
                    questions = questions.GetRange(0, questionsAmount);
            }

            return questions;
        }

        /// <summary>
        /// generate results, score, success...
        /// </summary>
        /// <returns></returns>
        private async Task<SimulatorResultDto> GetSimulatorResult()
        {
            var simulatorDuration = new TimeSpan();
            var score = 0;
            var isASuccess = false;
            var details = new List<SimulatorResultDetailsDto>();

            // Unanswered questions neither add nor subtract points.
            foreach (var log in _answerLogs.Where(x => x.HasBeenGiven == true))
            {
                // sum of good answer
                if (log.IsRight)
                    score++;

                // -4 for serious error (exam and smart exam only)
                else if ((new List<SimulatorTypeDto>{ SimulatorTypeDto.Examen, SimulatorTypeDto.Smart, SimulatorTypeDto.Ultimate }).Contains(SimulatorType) && log.IsSerious)
                    score -= 4;
            }

            // final score can't be negative
            if (score < 0)
                score = 0;

            switch (SimulatorType)
            {
                case SimulatorTypeDto.Examen:
                    // Examen and Ultimate use the licence's pass mark, Smart uses the fixed 21,
                    // and only these three get per-chapter details.
                    isASuccess = score >= Licence.NbrToSucceed;
                    details = await GetResultDetails();
                    break;
                case SimulatorTypeDto.Smart:
                    isASuccess = score >= _nbrToSucceedForSmart;
                    details = await GetResultDetails();
                    break;
                case SimulatorTypeDto.Ultimate:
                    isASuccess = score >= Licence.NbrToSucceed;
                    details = await GetResultDetails();
                    break;

                case SimulatorTypeDto.Exercice:
                    isASuccess = score >= _nbrToSucceedForExercice;
                    break;

                // Série de priorités
                case SimulatorTypeDto.Priorities:
                    isASuccess = score >= _nbrToSucceedForPriorities;
                    break;
            }

            if (_startDate != null && _lastFinishDate != null)
                simulatorDuration = (DateTime)_lastFinishDate - _startDate;           

            //result
            var result = new SimulatorResultDto
            {
                EntityId = EntityId,
                IsASuccess = isASuccess,
                NbrOfQuestions = NumberOfQuestions,
                Score = score,
                SimulatorType = SimulatorType,
                Details = details,
                AnswerLogs = _answerLogs,
                Duration = simulatorDuration
            };
            return result;
        }

        /// <summary>
        /// Obtenir les résultats par chapitre de l'exam
        /// </summary>
        /// <returns></returns>
        private async Task<List<SimulatorResultDetailsDto>> GetResultDetails()
        {
            var details = new List<SimulatorResultDetailsDto>();

            // on récupère le nombre de question par chapitre de l'exam
            var questionsByChapter = _answerLogs.GroupBy(x => x.ChapterId).Select(group => new { group.Key, NbrAnswers = group.Count() }).ToList();

            foreach (var item in questionsByChapter)
            {
                var detail = new SimulatorResultDetailsDto
                {
                    ChapterId = item.Key,
                    ExamId = EntityId,
                    NbrOfQuestions = item.NbrAnswers,
                    NbrOfErrors = item.NbrAnswers
                };
                details.Add(detail);
            }

            // on récupère le nombre de bonnes questions par chapitre et par série
            foreach (var rightAnswers in _answerLogs.Where(x => x.IsRight).GroupBy(x => x.ChapterId).Select(group => new { group.Key, NbrAnswers = group.Count() }).ToList())
            {
                var detail = details.Where(x => x.ChapterId == rightAnswers.Key).FirstOrDefault();
                if (detail != null)
                {
                    detail.NbrOfGoodAnswers = rightAnswers.NbrAnswers;
                    detail.NbrOfErrors = detail.NbrOfQuestions - rightAnswers.NbrAnswers;
                }                
            }

            // on ajoute les images & les scores
            try
            {
                // If fetching chapters fails, the details keep their counts but have no title,
                // picture or average.
                var chapters = await _dataService.GetChaptersAsync();
                foreach (var detail in details)
                {
                    var chapter = chapters.Where(x => x.Id == detail.ChapterId).FirstOrDefault();
                    if (chapter != null)
                    {
                        detail.Chapter = chapter.Title;
                        detail.Picture = chapter.Picture;
                        // Integer percentage, e.g. 3 good answers out of 4 gives 75; the divisor
                        // is at least 1 because each group has a member.
                        detail.AverageScore = (100 * detail.NbrOfGoodAnswers) / detail.NbrOfQuestions;
                    }
                }
            }
            catch (NoConnectionOnRequestException)
            {
                // no connection
            }
            catch (LostConnectionOnRequestException)
            {
                // Timeout/lost connection
            }
            catch (OperationCanceledException)
            {
                // request aborted user side
            }
            catch (Exception)
            {
                // an unknowned error
            }

            //on trie par score les résultats
            details = details.OrderByDescending(x => x.AverageScore).ToList();

            return details;
        }

        private void CleanSimulator()
        {
            // EntityId, SimulatorType and _lastFinishDate are not reset here; StartSimulator sets
            // the first two itself.
            _currentIndex = 0;
            _questions = null;
            Licence = null;
            UserProfile = null;
            _answerLogs = null;
        }
        #endregion
    }
}
