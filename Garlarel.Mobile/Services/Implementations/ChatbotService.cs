/*
 * Sends a question, prior history and chat id to the chatbot endpoint and returns its reply, with
 * the input and image fields left empty.
 */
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
        public async Task<ChatbotResponseDto> GetChatbotResponse(string question, System.Collections.Generic.List<ChatbotHistory> history, String chatId)
        {
            var chatbotRequest = new ChatbotRequestDto
            {
                Chat_history = history,
                Chat_id = chatId,
                Question = question,
                Question_input = "",
                Image_description = ""
            };
            // Builds its own client per call, not the shared ServiceBase one, so the access token
            // travels with the request itself.
            var chatbotClient = new GarlarelClient("");

            return await chatbotClient.GetChatbotResponseAsync(chatbotRequest, Settings.AccessToken);
        }
    }
}
