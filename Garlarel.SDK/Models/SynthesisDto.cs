/*
 * Holds synthesis text for a chapter, by id and as an embedded ChapterDto.
 */
namespace Garlarel.SDK.Models
{
    public class SynthesisDto
    {
        public string Content { get; set; }
        public int ChapterID { get; set; }
        public ChapterDto Chapter { get; set; }
        public int Id { get; set; }
    }
}
