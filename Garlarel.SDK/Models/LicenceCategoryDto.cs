/*
 * Plain data for a licence category, including its total question count and how many are needed to
 * succeed.
 */
namespace Garlarel.SDK.Models
{
    public class LicenceCategoryDto
    {
        public int Id { get; set; }
        public int Number { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public int NbrQuestions { get; set; }
        public int NbrToSucceed { get; set; }
        public string PictureUrl { get; set; }
    }
}
