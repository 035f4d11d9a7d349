/*
 * Holds the outcome of checking one answer, along with its explanation text.
 */
namespace Garlarel.SDK.Models
{
    public class AnswerResultDto
    {
        public int AnswerId { get; set; }
        public int QuestionId { get; set; }
        public bool IsRight { get; set; }
        public string AnswerInfo { get; set; }
    }
}
