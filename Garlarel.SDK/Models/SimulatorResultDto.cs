/*
 * Carries a finished or ongoing simulator result for display: its score, its counts and, through
 * Details, a per-chapter breakdown of good answers and errors.
 */
using System;

using System.Collections.Generic;


namespace Garlarel.SDK.Models
{    
    public class SimulatorResultDto
    {
        public int SimulatorId {get;set;}
        public int EntityId { get; set; }
        public SimulatorTypeDto SimulatorType { get; set; }
        public int ExamId { get; set; }
        public int ChapterId { get; set; }
        public bool IsASuccess { get; set; }
        public bool IsFinished { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int Score { get; set; }
        public int NbrOfQuestions { get; set; }
        public string Title {get;set;}
        public string Subtitle {get;set;}
        /// <summary>
        /// Newtonsoft writes a TimeSpan as its constant string form, for example "00:12:30", so the
        /// payload must use that format.
        /// </summary>
        public TimeSpan Duration {get;set;}
        public int NbrOfErrors { get; set; }
        /// <summary>
        /// Holds one entry per chapter covered, each with its own question, good-answer and error
        /// counts.
        /// </summary>
        public List<SimulatorResultDetailsDto> Details { get; set; }
        public List<AnswerLogDto> AnswerLogs { get; set; }
    }

    /// <summary>
    /// Holds per-chapter figures for a result; it has no link back to its parent apart from being
    /// in the Details list.
    /// </summary>
    public class SimulatorResultDetailsDto
    { 
        public int ExamId {get;set;}
        public int ChapterId {get;set;}
        public string Chapter { get; set; }
        public string Picture { get; set; }
        public int NbrOfGoodAnswers { get; set; }
        public int NbrOfErrors { get; set; }
        public int NbrOfQuestions { get; set; }
        public int AverageScore {get; set;}
    }
}
