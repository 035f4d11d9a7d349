/*
 * Titled score record holding previous, current and maximum scores plus a progression value, all
 * as integers.
 */
namespace Garlarel.Mobile.Models
{
    public class ProgressResultInfo
    {
        public string Title { get; set; }
        public int PreviousScore { get; set; }
        public int CurrentScore { get; set; }
        public int MaxScore { get; set; }
        public int Progression { get; set; }
    }
}
