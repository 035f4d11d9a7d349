/*
 * Declares a simulator session that is started for a simulator type and an optional entity.
 * Answers are submitted question by question, and finishing the session returns a result;
 * progress, finish state and the last finish date are exposed.
 */
using Garlarel.SDK.Models;
using System.Threading.Tasks;

namespace Garlarel.Mobile.Services
{
    public interface ISimulatorService
    {
        Task<bool> StartSimulator(SimulatorTypeDto simulatorType, int entityId = 0);

        Task<AnswerResultDto> GiveAnswer(AnswerDto givenAnswer);

        QuestionDto GetQuestion();

        Task<SimulatorResultDto> FinishSimulator();

        int QuestionNumber { get; }

        int NumberOfQuestions { get; }

        bool IsFinished { get; }

        System.DateTime? LastFinishDate { get; }
    }
}
