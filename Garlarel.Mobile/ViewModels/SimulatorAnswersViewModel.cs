/*
 * Turns a finished series' answer logs into the correction list on the answers page, with one
 * entry per question in question order. Each entry carries the question, its pass or fail color
 * and image, the optional explanation, and its answers colored to mark the right one and any wrong
 * one chosen.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Garlarel.Mobile.Models;
using Garlarel.Mobile.Resx;
using Garlarel.SDK.Models;

namespace Garlarel.Mobile.ViewModels
{
    public class SimulatorAnswersViewModel : BaseViewModel
    {
        private const string _rightColor = "#1ABC9C";
        private const string _wrongColor = "#E17055";
        // The page shows at most three proposed answers per question.
        private const int _answersShown = 3;

        public ObservableCollection<AnsweredQuestionDetails> AnswerDetails { get; } = new ObservableCollection<AnsweredQuestionDetails>();

        public SimulatorAnswersViewModel() : base(AppResources.title_results)
        {
        }

        /// <summary>
        /// Parameter: the series' answer logs, each holding its question.
        /// </summary>
        public override Task InitializeAsync(params object[] parameters)
        {
            // The first parameter must be a List<AnswerLogDto>; sorting by QuestionNumber puts the
            // entries in the order the questions were asked.
            foreach (var log in ((List<AnswerLogDto>)parameters[0]).OrderBy(x => x.QuestionNumber))
            {
                // Right answers are green and a given wrong answer is red, both with white text;
                // the others are white with black text. For example, if answer 5 was given and is
                // wrong, answer 5 is red and the right answer is green.
                var answers = log.Question.Answers.Select(a => new AvailableAnswerDetails
                {
                    Entitled = a.Entitled,
                    Color = a.IsRight ? _rightColor : a.Id == log.AnswerId && log.HasBeenGiven ? _wrongColor : "White",
                    TextColor = a.IsRight || (a.Id == log.AnswerId && log.HasBeenGiven) ? "White" : "Black",
                    IsVisible = true
                }).ToList();
                // Pads with hidden entries up to three, so every row keeps three slots; a question
                // with more than three answers keeps them all.
                while (answers.Count < _answersShown)
                    answers.Add(new AvailableAnswerDetails { IsVisible = false });

                // QuestionNumber is zero-based here, so log 0 is labelled "Question 1".
                AnswerDetails.Add(new AnsweredQuestionDetails
                {
                    Name = $"Question {log.QuestionNumber + 1}",
                    Title = log.Question.Title,
                    ResultImage = log.IsRight ? "answer_right" : "answer_wrong",
                    Picture = log.Question.PictureUrlFull,
                    Color = log.IsRight ? _rightColor : _wrongColor,
                    AnswerDetails = answers,
                    AnswerInfo = log.Question.AnswerInfo,
                    IsInfoVisible = !string.IsNullOrWhiteSpace(log.Question.AnswerInfo)
                });
            }
            return Task.FromResult(0);
        }
    }
}
