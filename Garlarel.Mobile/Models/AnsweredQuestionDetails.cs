/*
 * Display data for a question after it was answered: texts, images, string colours, an info text
 * with its own visibility flag, and one AvailableAnswerDetails per listed answer, each with its
 * own colours and visibility.
 */
using System.Collections.Generic;

namespace Garlarel.Mobile.Models
{
	public class AnsweredQuestionDetails
	{
		public string Name { get; set; }
		public string Title { get; set; }
		public string ResultImage { get; set; }
		public string Picture { get; set; }
		public List<AvailableAnswerDetails> AnswerDetails { get; set; }
		public string Color { get; set; }
		public string AnswerInfo { get; set; }
        public bool IsInfoVisible { get; set; }
    }

	public class AvailableAnswerDetails
	{
		public string Entitled { get; set; }
		public string Color { get; set; }
		public string TextColor { get; set; }
        public bool IsVisible { get; set; }

    }
}
