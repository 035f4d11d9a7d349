/*
 * Result texts for display; the score and duration are held as already formatted strings.
 */
namespace Garlarel.Mobile.Models
{
    public class ScoreResultInfo
    {
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string Message { get; set; }
        public string Score { get; set; }
        public string Duration { get; set; }
    }
}
