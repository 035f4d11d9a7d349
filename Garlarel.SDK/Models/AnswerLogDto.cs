/*
 * Records one answer given during a simulator run, linked by ids to its answer, question, chapter
 * and simulator.
 */
using System;

using Newtonsoft.Json;

namespace Garlarel.SDK.Models
{
    public class AnswerLogDto
    {
        public int AnswerId { get; set; }
        public int QuestionId { get; set; }
        public int ChapterId { get; set; }
        public int SimulatorId { get; set; }
        public int QuestionNumber { get; set; }
        public DateTime Date { get; set; }
        public bool IsRight { get; set; }
        public int QuestionChapterId { get; set; }
        public bool IsSerious { get; set; }
        public bool HasBeenGiven { get; set; }

        /// <summary>
        /// Newtonsoft skips this property in both directions, so JSON never fills it in or writes
        /// it out.
        /// </summary>
        [JsonIgnore]
        public QuestionDto Question { get; set; }
    }
}
