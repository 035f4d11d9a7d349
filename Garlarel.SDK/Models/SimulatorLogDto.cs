/*
 * Logs one simulator run with its score, its outcome flags and its start and end times.
 */
using System;

using System.Collections.Generic;


namespace Garlarel.SDK.Models
{
    public class SimulatorLogDto
    {
        public int Id { get; set; }
        public SimulatorTypeDto SimulatorType { get; set; }
        public SimulatorOriginDto SimulatorOrigin { get; set; }
        public int EntityId { get; set; }
        public int Score { get; set; }
        public int NbrOfQuestions { get; set; }
        public bool IsASuccess { get; set; }
        public bool IsFinished { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        /// <summary>
        /// Holds one entry per logged answer. Unlike AnswerLogDto.Question, this list does travel
        /// through JSON.
        /// </summary>
        public List<AnswerLogDto> AnswerLogs { get; set; }
    }
}
