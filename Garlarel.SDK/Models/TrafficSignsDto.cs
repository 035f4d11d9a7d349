/*
 * Traffic sign record holding a numeric id, a code, a title and a picture URL.
 */
namespace Garlarel.SDK.Models
{
    public class TrafficSignsDto
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Title { get; set; }
        public string PictureUrl { get; set; }
    }
}
