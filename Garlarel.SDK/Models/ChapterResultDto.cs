/*
 * Summarizes results for one chapter: a count, an average score, and titles and a picture for
 * display.
 */
namespace Garlarel.SDK.Models
{
    public class ChapterResultDto
    {
        public int Count { get; set; }
        public int ChapterId { get; set; }
        public string ExamTitle { get; set; }
        public string ChapterTitle { get; set; }
        public string ChapterPicture { get; set; }
        public int AverageScore { get; set; }
        public bool IsLimited { get; set; }
    }
}
