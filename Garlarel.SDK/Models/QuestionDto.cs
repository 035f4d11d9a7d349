/*
 * Holds one question with its media links, its chapter ids and its list of possible answers.
 * MediaDuration is a plain int, and its unit is not fixed here.
 */
using System.Collections.Generic;


namespace Garlarel.SDK.Models
{
    public class QuestionDto
    {
        public int Id { get; set; }
        public int Number { get; set; }
        public string Title { get; set; }
        public string AnswerInfo { get; set; }
        public string PictureUrl { get; set; }
        public string PictureUrlFull { get; set; }
        public string MediaUrl { get; set; }
        public string MediaUrlFull { get; set; }
        public int MediaDuration { get; set; }
        public int ChapterID { get; set; }
        public int QuestionChapterId { get; set; }
        public bool IsSeriousFault { get; set; }
        /// <summary>
        /// Filled from the JSON payload; it stays null when the payload has no answers.
        /// </summary>
        public List<AnswerDto> Answers { get; set; }
    }      
}
