using System;
using System.Threading.Tasks;
using Garlarel.Mobile.Helpers;
using Garlarel.SDK;
using Garlarel.SDK.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Garlarel.Mobile.Services.Implementations
{
    public class ChatbotService
    {
        public async Task<ChatbotResponseDto> GetChatbotResponse(string Question, System.Collections.Generic.List<ChatbotHistory> answers, String chatId)
        {
            var chatbotRequest = new ChatbotRequestDto
            {
                Chat_history = answers,
                Chat_id = chatId,
                Question = Question,
                Question_input = "",
                Image_description = ""
            };
            var chatbotClient = new GarlarelClient("");

            return await chatbotClient.GetChatbotResponseAsync(chatbotRequest, Settings.AccessToken);
        }
    }
}
