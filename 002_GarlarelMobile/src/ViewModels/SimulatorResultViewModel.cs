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
        private SimulatorResultDto _result;

        public string ResultImage { get; private set; }
        public string ResultMessage { get; private set; }
        public string ScoreMessage { get; private set; }
        public string CommentMessage { get; private set; }
        public List<SimulatorResultDetailsDto> Details { get; private set; }
        public bool ShowQuestionsOrigin { get; private set; }
        public bool ShowProgression { get; private set; }
        public string ProgressionMessage { get; private set; }
        public ProgressResultInfo ProgressInfo { get; private set; }
        public bool ShowUltimateMessage { get; private set; }
        public string UltimateImage { get; private set; }
        public string UltimateTitle { get; private set; }
        public string UltimateMessage { get; private set; }
        public bool ShowGameScore { get; private set; }
        public bool ShowHighScoreMessage { get; private set; }
        public ScoreResultInfo ScoreInfo { get; private set; }

        public Command GoHomeCommand { get; }
        public Command RestartCommand { get; }
        public Command GoToAnswersCommand { get; }

        public SimulatorResultViewModel() : base(AppResources.title_results)
        {
            GoHomeCommand = new Command(async () => await NavigationService.NavigateBackToRootAsync());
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
            _result = (SimulatorResultDto)parameters[0];
            ResultImage = _result.IsASuccess ? "simulator_success" : "simulator_failed";
            ResultMessage = _result.IsASuccess ? AppResources.label_simulator_youhavesucceeded : AppResources.label_simulator_youfailed;
            ScoreMessage = $"{AppResources.label_simulator_youhaveobtained} {_result.Score}/{_result.NbrOfQuestions}";
            CommentMessage = $"En {FormatHelper.FormatDurationInText(_result.Duration)}";

            switch (_result.SimulatorType)
            {
                case SimulatorTypeDto.Examen:
                case SimulatorTypeDto.Smart:
                    Details = _result.Details;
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
                    await LoadProgression((int)parameters[1]);
                    break;
                case SimulatorTypeDto.Priorities:
                    LoadGameScore();
                    break;
            }
            OnPropertyChanged(string.Empty);
        }

        private async Task LoadProgression(int previousScore)
        {
            try
            {
                var chapter = (await DataService.GetChapterResultsAsync()).FirstOrDefault(x => x.ChapterId == _result.EntityId);
                if (chapter == null)
                    return;
                ProgressInfo = new ProgressResultInfo
                {
                    Title = chapter.ChapterTitle,
                    PreviousScore = Math.Min(previousScore, chapter.AverageScore),
                    CurrentScore = chapter.AverageScore,
                    MaxScore = 100,
                    Progression = Math.Max(0, chapter.AverageScore - previousScore)
                };
                ProgressionMessage = "Ta progression";
                ShowProgression = true;
            }
            catch (Exception)
            {
            }
        }

        private void LoadGameScore()
        {
            var duration = (int)_result.Duration.TotalSeconds;
            // A better score, or the same score in less time, is the new record.
            ShowHighScoreMessage = _result.Score > Settings.BestPrioritiesGameScore
                || (_result.Score == Settings.BestPrioritiesGameScore && (Settings.BestPrioritiesGameDuration == 0 || duration < Settings.BestPrioritiesGameDuration));
            if (ShowHighScoreMessage)
            {
                Settings.BestPrioritiesGameScore = _result.Score;
                Settings.BestPrioritiesGameDuration = duration;
            }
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
