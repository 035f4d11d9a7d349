/*
 * Title, value and image triple for simple lists; omitted constructor arguments become empty
 * strings rather than null.
 */
namespace Garlarel.Mobile.Models
{
    public class SimpleListElement
    {
        public string Title { get; set; }
        public string Value { get; set; }
        public string Image { get; set; }

        public SimpleListElement(string title = "", string value= "", string image = "")
        {
            this.Title = title;
            this.Value = value;
            this.Image = image;
        }
    }
}
