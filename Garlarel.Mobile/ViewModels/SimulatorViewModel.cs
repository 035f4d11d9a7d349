/*
 * Runs one question series through the simulator service, which holds the questions, the position
 * and the finished state. InitializeAsync records a chapter's prior score for exercises, starts
 * the series and loads the first question. LoadQuestion copies the current question into bindable
 * state. SelectAnswer sends an answer and either moves on or stops on a wrong exercise answer.
 * FinishSimulator closes the series once and opens the result page. Events tell the view when a
 * question loads, when a wrong answer is chosen and when the series completes.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Garlarel.Mobile.Helpers;
using Garlarel.Mobile.Resx;
using Garlarel.Mobile.Services;
using Garlarel.Mobile.Views;
using Garlarel.SDK.Models;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Garlarel.Mobile.ViewModels
{
    public class SimulatorViewModel : BaseViewModel
    {
        /// <summary>
        /// Taken from DependencyService; QuestionNumber, NumberOfQuestions and IsFinished are read
        /// from it after each call rather than tracked here.
        /// </summary>
        private readonly ISimulatorService _simulatorService;
        /// <summary>
        /// Stays 0 unless an exercise's chapter score is found; it is passed to the result page in
        /// every case.
        /// </summary>
        private int _previousScore;

        public event EventHandler OnQuestionLoaded;
        public event EventHandler OnSimulatorCompleted;
        public event EventHandler OnWrongAnswerSelected;

        public ObservableCollection<AnswerDto> Answers { get; } = new ObservableCollection<AnswerDto>();
        public Command<AnswerDto> AnswerSelectedCommand { get; }
        public Command NextQuestionCommand { get; }
        public Command FullScreenImageCommand { get; }
        public Command GoToAsk2ErrorsCommand { get; }

        private QuestionDto _question;
        public QuestionDto Question
        {
            get => _question;
            set
            {
                _question = value;
                OnPropertyChanged(nameof(Question));
            }
        }

        private AnswerDto _correctAnswer;
        public AnswerDto CorrectAnswer
        {
            get => _correctAnswer;
            set
            {
                _correctAnswer = value;
                OnPropertyChanged(nameof(CorrectAnswer));
            }
        }

        private AnswerDto _givenAnswer;
        public AnswerDto GivenAnswer
        {
            get => _givenAnswer;
            set
            {
                _givenAnswer = value;
                OnPropertyChanged(nameof(GivenAnswer));
            }
        }

        /// <summary>
        /// Starts true and is cleared only after the series has started with at least one question.
        /// </summary>
        private bool _isLoadingSimulator = true;
        public bool IsLoadingSimulator
        {
            get => _isLoadingSimulator;
            set
            {
                _isLoadingSimulator = value;
                OnPropertyChanged(nameof(IsLoadingSimulator));
            }
        }

        private bool _isWrong;
        public bool IsWrong
        {
            get => _isWrong;
            set
            {
                _isWrong = value;
                OnPropertyChanged(nameof(IsWrong));
            }
        }

        private bool _hasAnswerInfo;
        public bool HasAnswerInfo
        {
            get => _hasAnswerInfo;
            set
            {
                _hasAnswerInfo = value;
                OnPropertyChanged(nameof(HasAnswerInfo));
            }
        }

        /// <summary>
        /// Serves as FinishSimulator's once-only guard; it is set true there and never reset in
        /// this class.
        /// </summary>
        private bool _isRefreshing;
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        private bool _isSubtitled;
        public bool IsSubtitled
        {
            get => _isSubtitled;
            set
            {
                _isSubtitled = value;
                OnPropertyChanged(nameof(IsSubtitled));
            }
        }

        private int _questionNumber;
        public int QuestionNumber
        {
            get => _questionNumber;
            set
            {
                _questionNumber = value;
                OnPropertyChanged(nameof(QuestionNumber));
                // ProgressInfo is computed from this and NumberOfQuestions, so both setters notify
                // it.
                OnPropertyChanged(nameof(ProgressInfo));
            }
        }

        private int _numberOfQuestions;
        public int NumberOfQuestions
        {
            get => _numberOfQuestions;
            set
            {
                _numberOfQuestions = value;
                OnPropertyChanged(nameof(NumberOfQuestions));
                OnPropertyChanged(nameof(ProgressInfo));
            }
        }

        /// <summary>
        /// For example, question 3 of 40 reads "3/40".
        /// </summary>
        public string ProgressInfo => $"{QuestionNumber}/{NumberOfQuestions}";

        private double _questionProgress;
        public double QuestionProgress
        {
            get => _questionProgress;
            set
            {
                _questionProgress = value;
                OnPropertyChanged(nameof(QuestionProgress));
            }
        }

        private string _questionTitle;
        public string QuestionTitle
        {
            get => _questionTitle;
            set
            {
                _questionTitle = value;
                OnPropertyChanged(nameof(QuestionTitle));
            }
        }

        private string _questionSubtitle;
        public string QuestionSubtitle
        {
            get => _questionSubtitle;
            set
            {
                _questionSubtitle = value;
                OnPropertyChanged(nameof(QuestionSubtitle));
            }
        }

        public int ImageAspect => (int)Aspect.AspectFill;

        // Exam types run on the timer and show no correction; exercises explain each mistake.
        private bool _isExam;
        public bool IsExam
        {
            get => _isExam;
            set
            {
                _isExam = value;
                OnPropertyChanged(nameof(IsExam));
                // HasA2EAvailable is derived from IsExam, so its change is raised here.
                OnPropertyChanged(nameof(HasA2EAvailable));
            }
        }

        public bool HasA2EAvailable => !IsExam;

        public SimulatorViewModel() : base(AppResources.title_examsimulator)
        {
            _simulatorService = DependencyService.Get<ISimulatorService>();
            AnswerSelectedCommand = new Command<AnswerDto>(async (answer) => await SelectAnswer(answer));
            NextQuestionCommand = new Command(async () => await LoadQuestion());
            FullScreenImageCommand = new Command(async () => await PopupNavigation.Instance.PushAsync(new FullScreenImagePopup(Question?.PictureUrlFull)));
            // Opens the chat with the Ask2Errors type, the current question and GivenAnswer, which
            // is null until an answer is chosen for this question.
            GoToAsk2ErrorsCommand = new Command(async () => await NavigationService.NavigateToAsync<ChatViewModel>(ChatType.Ask2Errors, Question, GivenAnswer));
        }

        public override async Task InitializeAsync(params object[] parameters)
        {
            var simulatorType = (SimulatorTypeDto)parameters[0];
            // The entity id defaults to 0 when only the type is passed.
            var entityId = parameters.Length > 1 ? (int)parameters[1] : 0;
            IsExam = simulatorType == SimulatorTypeDto.Examen || simulatorType == SimulatorTypeDto.Smart || simulatorType == SimulatorTypeDto.Ultimate;
            // A failed lookup is swallowed and leaves the previous score at 0, so the series still
            // starts.
            try
            {
                // The chapter's score before this series, for the progression on the result page.
                if (simulatorType == SimulatorTypeDto.Exercice)
                    _previousScore = (await DataService.GetChapterResultsAsync())?.FirstOrDefault(x => x.ChapterId == entityId)?.AverageScore ?? 0;
            }
            catch (Exception)
            {
            }

            // StartSimulator runs first, and the count is read only after it succeeds. A failed
            // start or an empty series shows an alert and leaves the page.
            if (!await _simulatorService.StartSimulator(simulatorType, entityId) || _simulatorService.NumberOfQuestions == 0)
            {
                await Helper.DisplayAlert("Série indisponible", "Impossible de charger les questions. Vérifie ta connexion et réessaie.");
                await NavigationService.NavigateBackAsync();
                return;
            }
            NumberOfQuestions = _simulatorService.NumberOfQuestions;
            // The question count is already set before the loading flag clears and the first
            // question is shown.
            IsLoadingSimulator = false;
            await LoadQuestion();
        }

        public async Task LoadQuestion()
        {
            // Checking IsFinished first lets both NextQuestionCommand and the last answer end the
            // series instead of reading past its end.
            if (_simulatorService.IsFinished)
            {
                await FinishSimulator();
                return;
            }

            var question = _simulatorService.GetQuestion();
            // Only the first newline splits the title. "Title\nLine two\nLine three" gives the
            // title "Title" and the subtitle "Line two\nLine three". With no newline the subtitle
            // is null and IsSubtitled is false; a null title becomes empty.
            var lines = (question.Title ?? string.Empty).Split(new[] { '\n' }, 2);
            QuestionTitle = lines[0].Trim();
            QuestionSubtitle = lines.Length > 1 ? lines[1].Trim() : null;
            IsSubtitled = !string.IsNullOrEmpty(QuestionSubtitle);
            // The collection is cleared and refilled in place rather than replaced, since Answers
            // has no setter.
            Answers.Clear();
            foreach (var answer in question.Answers)
                Answers.Add(answer);
            // Takes the first right answer, or null if the question has none.
            CorrectAnswer = question.Answers.FirstOrDefault(x => x.IsRight);
            GivenAnswer = null;
            // Resetting IsWrong re-enables SelectAnswer, which ignores taps while it is true.
            IsWrong = false;
            HasAnswerInfo = false;
            QuestionProgress = 0;
            // Question and number are set last, and the event fires only after all per-question
            // state is in place.
            Question = question;
            QuestionNumber = _simulatorService.QuestionNumber;
            OnQuestionLoaded?.Invoke(this, EventArgs.Empty);
        }

        private async Task SelectAnswer(AnswerDto answer)
        {
            // Ignores taps while an answer is being sent, after a wrong exercise answer until the
            // next question loads, and when the answer is null.
            if (IsBusy || IsWrong || answer == null)
                return;

            IsBusy = true;
            try
            {
                var result = await _simulatorService.GiveAnswer(answer);
                GivenAnswer = answer;
                // Exams always move on without showing a correction. Exercises move on after a
                // right answer; otherwise they stay on the question, mark it wrong and show the
                // explanation when the service returned one.
                if (IsExam || result.IsRight)
                {
                    await LoadQuestion();
                }
                else
                {
                    HasAnswerInfo = !string.IsNullOrWhiteSpace(result.AnswerInfo);
                    IsWrong = true;
                    OnWrongAnswerSelected?.Invoke(this, EventArgs.Empty);
                }
            }
            finally
            {
                // Cleared even if GiveAnswer or LoadQuestion throws; the exception itself is not
                // caught here.
                IsBusy = false;
            }
        }

        private async Task FinishSimulator()
        {
            // The timer and an answer may both end the last question: the series ends once.
            if (IsRefreshing)
                return;
            // The event is raised before the service closes the series.
            OnSimulatorCompleted?.Invoke(this, EventArgs.Empty);
            IsRefreshing = true;
            var result = await _simulatorService.FinishSimulator();
            // The parameters match SimulatorResultViewModel: first the result, then the previous
            // chapter score.
            await NavigationService.NavigateToAsync<SimulatorResultViewModel>(result, _previousScore);
            // The finished series is not kept under the result page.
            await NavigationService.RemoveLastFromBackStackAsync();
        }
    }
}
