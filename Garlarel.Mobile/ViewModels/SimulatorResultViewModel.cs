/*
 * Shows a finished series' outcome. InitializeAsync stores the result and fills the success, score
 * and duration texts. It then fills one extra section chosen by simulator type: question origins
 * for exam and smart series, a fixed verdict for the ultimate test, chapter progression for
 * exercises, and a best-score check for the priorities game. Each section stays hidden until its
 * Show flag is set. The commands read the stored result, so they need InitializeAsync to have run
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Garlarel.Mobile.Helpers;
using Garlarel.Mobile.Models;
using Garlarel.Mobile.Resx;
using Garlarel.SDK.Models;
using Xamarin.Forms;

namespace Garlarel.Mobile.ViewModels
{
    public class SimulatorResultViewModel : BaseViewModel
    {
        /// <summary>
        /// Set once in InitializeAsync; RestartCommand reads its type and entity id, and
        /// GoToAnswersCommand reads its answer logs.
        /// </summary>
        private SimulatorResultDto _result;

        private string _resultImage;
        public string ResultImage
        {
            get => _resultImage;
            set
            {
                _resultImage = value;
                OnPropertyChanged(nameof(ResultImage));
            }
        }

        private string _resultMessage;
        public string ResultMessage
        {
            get => _resultMessage;
            set
            {
                _resultMessage = value;
                OnPropertyChanged(nameof(ResultMessage));
            }
        }

        private string _scoreMessage;
        public string ScoreMessage
        {
            get => _scoreMessage;
            set
            {
                _scoreMessage = value;
                OnPropertyChanged(nameof(ScoreMessage));
            }
        }

        private string _commentMessage;
        public string CommentMessage
        {
            get => _commentMessage;
            set
            {
                _commentMessage = value;
                OnPropertyChanged(nameof(CommentMessage));
            }
        }

        private List<SimulatorResultDetailsDto> _details;
        public List<SimulatorResultDetailsDto> Details
        {
            get => _details;
            set
            {
                _details = value;
                OnPropertyChanged(nameof(Details));
            }
        }

        private bool _showQuestionsOrigin;
        public bool ShowQuestionsOrigin
        {
            get => _showQuestionsOrigin;
            set
            {
                _showQuestionsOrigin = value;
                OnPropertyChanged(nameof(ShowQuestionsOrigin));
            }
        }

        private bool _showProgression;
        public bool ShowProgression
        {
            get => _showProgression;
            set
            {
                _showProgression = value;
                OnPropertyChanged(nameof(ShowProgression));
            }
        }

        private string _progressionMessage;
        public string ProgressionMessage
        {
            get => _progressionMessage;
            set
            {
                _progressionMessage = value;
                OnPropertyChanged(nameof(ProgressionMessage));
            }
        }

        private ProgressResultInfo _progressInfo;
        public ProgressResultInfo ProgressInfo
        {
            get => _progressInfo;
            set
            {
                _progressInfo = value;
                OnPropertyChanged(nameof(ProgressInfo));
            }
        }

        private bool _showUltimateMessage;
        public bool ShowUltimateMessage
        {
            get => _showUltimateMessage;
            set
            {
                _showUltimateMessage = value;
                OnPropertyChanged(nameof(ShowUltimateMessage));
            }
        }

        private string _ultimateImage;
        public string UltimateImage
        {
            get => _ultimateImage;
            set
            {
                _ultimateImage = value;
                OnPropertyChanged(nameof(UltimateImage));
            }
        }

        private string _ultimateTitle;
        public string UltimateTitle
        {
            get => _ultimateTitle;
            set
            {
                _ultimateTitle = value;
                OnPropertyChanged(nameof(UltimateTitle));
            }
        }

        private string _ultimateMessage;
        public string UltimateMessage
        {
            get => _ultimateMessage;
            set
            {
                _ultimateMessage = value;
                OnPropertyChanged(nameof(UltimateMessage));
            }
        }

        private bool _showGameScore;
        public bool ShowGameScore
        {
            get => _showGameScore;
            set
            {
                _showGameScore = value;
                OnPropertyChanged(nameof(ShowGameScore));
            }
        }

        private bool _showHighScoreMessage;
        public bool ShowHighScoreMessage
        {
            get => _showHighScoreMessage;
            set
            {
                _showHighScoreMessage = value;
                OnPropertyChanged(nameof(ShowHighScoreMessage));
            }
        }

        private ScoreResultInfo _scoreInfo;
        public ScoreResultInfo ScoreInfo
        {
            get => _scoreInfo;
            set
            {
                _scoreInfo = value;
                OnPropertyChanged(nameof(ScoreInfo));
            }
        }

        public Command GoHomeCommand { get; }
        public Command RestartCommand { get; }
        public Command GoToAnswersCommand { get; }

        public SimulatorResultViewModel() : base(AppResources.title_results)
        {
            GoHomeCommand = new Command(async () => await NavigationService.NavigateBackToRootAsync());
            // Opens a fresh series of the same type and entity first, then removes the last
            // back-stack entry. This is the same order SimulatorViewModel uses when it opens this
            // page.
            RestartCommand = new Command(async () =>
            {
                await NavigationService.NavigateToAsync<SimulatorViewModel>(_result.SimulatorType, _result.EntityId);
                await NavigationService.RemoveLastFromBackStackAsync();
            });
            GoToAnswersCommand = new Command(async () => await NavigationService.NavigateToAsync<SimulatorAnswersViewModel>(_result.AnswerLogs));
        }

        /// <summary>
        /// Parameters: the series' result and, for an exercise, the chapter's score before it.
        /// </summary>
        public override async Task InitializeAsync(params object[] parameters)
        {
            // The first parameter must be a SimulatorResultDto; the second is read only for
            // exercises.
            _result = (SimulatorResultDto)parameters[0];
            ResultImage = _result.IsASuccess ? "simulator_success" : "simulator_failed";
            ResultMessage = _result.IsASuccess ? AppResources.label_simulator_youhavesucceeded : AppResources.label_simulator_youfailed;
            // For example, a score of 33 with 40 questions gives the obtained label followed by
            // "33/40".
            ScoreMessage = $"{AppResources.label_simulator_youhaveobtained} {_result.Score}/{_result.NbrOfQuestions}";
            CommentMessage = $"En {FormatHelper.FormatDurationInText(_result.Duration)}";

            // Types not listed here leave every extra section hidden.
            switch (_result.SimulatorType)
            {
                case SimulatorTypeDto.Examen:
                case SimulatorTypeDto.Smart:
                    Details = _result.Details;
                    // With a null Details, null > 0 is false, so the origins section shows only
                    // for a non-empty list.
                    ShowQuestionsOrigin = Details?.Count > 0;
                    break;
                case SimulatorTypeDto.Ultimate:
                    ShowUltimateMessage = true;
                    UltimateImage = "simulators_ultimate";
                    UltimateTitle = _result.IsASuccess ? "Tu es prêt !" : "Pas encore prêt...";
                    UltimateMessage = _result.IsASuccess
                        ? "Tu as réussi des questions que tu n'avais jamais vues : tu peux passer l'examen."
                        : "Continue les exercices et les examens avant de retenter l'ultime test.";
                    break;
                case SimulatorTypeDto.Exercice:
                    // The second parameter is the score SimulatorViewModel read for the chapter
                    // before the series, or 0 when it was not found.
                    await LoadProgression((int)parameters[1]);
                    break;
                case SimulatorTypeDto.Priorities:
                    LoadGameScore();
                    break;
            }
        }

        /// <summary>
        /// Reloads the chapter results and picks the one whose ChapterId equals the result's
        /// EntityId. No match, or any exception, leaves the progression section hidden.
        /// </summary>
        private async Task LoadProgression(int previousScore)
        {
            try
            {
                var chapter = (await DataService.GetChapterResultsAsync()).FirstOrDefault(x => x.ChapterId == _result.EntityId);
                if (chapter == null)
                    return;
                // Scores run from 0 to 100. With 60 before and a new average of 72, this gives
                // PreviousScore 60, CurrentScore 72 and Progression 12. If the average fell to 55,
                // it gives PreviousScore 55 and Progression 0, so a drop never yields a negative
                // gain.
                ProgressInfo = new ProgressResultInfo
                {
                    Title = chapter.ChapterTitle,
                    PreviousScore = Math.Min(previousScore, chapter.AverageScore),
                    CurrentScore = chapter.AverageScore,
                    MaxScore = 100,
                    Progression = Math.Max(0, chapter.AverageScore - previousScore)
                };
                ProgressionMessage = "Ta progression";
                // The flag is set last, so the section appears only once ProgressInfo and its
                // message are filled.
                ShowProgression = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Compares this priorities game with the best stored in Settings and saves it when it sets
        /// a new record.
        /// </summary>
        private void LoadGameScore()
        {
            // The duration is truncated to whole seconds before it is compared and stored, so 95.8
            // s counts as 95.
            var duration = (int)_result.Duration.TotalSeconds;
            // A better score, or the same score in less time, is the new record.
            ShowHighScoreMessage = _result.Score > Settings.BestPrioritiesGameScore
                || (_result.Score == Settings.BestPrioritiesGameScore && (Settings.BestPrioritiesGameDuration == 0 || duration < Settings.BestPrioritiesGameDuration));
            // A stored duration of 0 means no time has been saved yet, so an equal score wins. For
            // example, best 18 in 0 s against new 18 in 95 s is a record; best 18 in 80 s against
            // new 18 in 95 s is not.
            if (ShowHighScoreMessage)
            {
                Settings.BestPrioritiesGameScore = _result.Score;
                Settings.BestPrioritiesGameDuration = duration;
            }
            // Built after the settings update, so the record text already shows this game when it
            // beat the old best.
            ScoreInfo = new ScoreResultInfo
            {
                Title = "Nouveau record !",
                Message = $"Ton record : {Settings.BestPrioritiesGameScore}/{_result.NbrOfQuestions} en {FormatHelper.FormatDurationInShortText(TimeSpan.FromSeconds(Settings.BestPrioritiesGameDuration))}",
                Score = $"{_result.Score}/{_result.NbrOfQuestions}",
                Duration = FormatHelper.FormatDurationInShortText(_result.Duration)
            };
            ShowGameScore = true;
        }
    }
}
