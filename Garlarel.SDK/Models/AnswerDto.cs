/*
 * Data holder for one answer choice, tied to its question through QuestionId.
 */
using Newtonsoft.Json;

namespace Garlarel.SDK.Models
{
    public class AnswerDto
    {
        public int Id { get; set; }
        public int QuestionId { get; set; }
        public string Entitled { get; set; }
        public bool IsRight { get; set; }
    }
}
