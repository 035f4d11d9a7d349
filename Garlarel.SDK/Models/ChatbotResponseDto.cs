/*
 * Holds a chatbot reply's text with its chat and message ids.
 */
namespace Garlarel.SDK.Models
{
    public class ChatbotResponseDto
    {
        public string chatId { get; set; }
        public string messageId { get; set; }
        public string output { get; set; }
    }
}
