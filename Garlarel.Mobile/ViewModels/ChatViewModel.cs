/*
 * Runs a chat page against a chatbot service. User texts come in through SendMessageCommand, and
 * each question goes to the service with the past turns and the chat id. The reply, or a fixed
 * error text, is added to Messages as a bot message. Initialization either asks a question built
 * from a wrongly answered exam question or shows a greeting.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Garlarel.Mobile.Services.Implementations;
using Garlarel.SDK.Exceptions.Requests;
using Garlarel.SDK.Models;
using Syncfusion.XForms.Chat;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Garlarel.Mobile.ViewModels
{
    public class ChatViewModel : BaseViewModel
    {
        private readonly ChatbotService _chatbotService = new ChatbotService();
        /// <summary>
        /// Holds every answered turn and is sent with each request; a failed turn is never added.
        /// </summary>
        private readonly List<ChatbotHistory> _history = new List<ChatbotHistory>();
        private readonly Author _bot = new Author { Name = "CodeGPT", Avatar = "app_codegpt" };
        /// <summary>
        /// Null until the first reply, then replaced by the id each response returns.
        /// </summary>
        private string _chatId;
        private bool _showTypingIndicator;

        public ObservableCollection<object> Messages { get; } = new ObservableCollection<object>();
        public Author CurrentUser { get; } = new Author { Name = "Moi" };
        public Command<TextMessage> SendMessageCommand { get; }

        public bool ShowTypingIndicator
        {
            get => _showTypingIndicator;
            set
            {
                _showTypingIndicator = value;
                OnPropertyChanged(nameof(ShowTypingIndicator));
            }
        }

        public ChatViewModel() : base("CodeGPT")
        {
            SendMessageCommand = new Command<TextMessage>(async (message) => await Ask(message.Text));
        }

        /// <summary>
        /// Parameters: the ChatType and, for Ask2Errors, the question and the answer given.
        /// </summary>
        public override async Task InitializeAsync(params object[] parameters)
        {
            if ((ChatType)parameters[0] == ChatType.Ask2Errors)
            {
                var question = (QuestionDto)parameters[1];
                // A null or non-AnswerDto value leaves the given-answer quote empty in the text.
                var givenAnswer = parameters[2] as AnswerDto;
                var text = $"Explique-moi mieux cette question : « {question.Title} » J'ai répondu « {givenAnswer?.Entitled} » mais la bonne réponse est « {question.Answers.FirstOrDefault(x => x.IsRight)?.Entitled} ».";
                // The question is shown as the user's own message before it is sent.
                Messages.Add(new TextMessage { Author = CurrentUser, Text = text, DateTime = DateTime.Now });
                await Ask(text);
            }
            else
            {
                AddBotMessage("Salut ! Je suis incollable sur la matière de l'examen, le code de la route et les astuces pour réussir. Pose-moi tes questions !");
            }
        }

        private async Task Ask(string question)
        {
            // Offline, the error shows at once and neither the request nor the typing indicator
            // starts.
            if (Connectivity.NetworkAccess == NetworkAccess.None)
            {
                ShowError(ChatErrorType.NoConnection);
                return;
            }

            ShowTypingIndicator = true;
            try
            {
                var response = await _chatbotService.GetChatbotResponse(question, _history, _chatId);
                // The history entry is added only after a successful response, with every input
                // except the question left empty.
                _chatId = response.chatId;
                _history.Add(new ChatbotHistory
                {
                    inputs = new ChatbotHistory.Inputs { question = question, image_description = "", question_input = "" },
                    outputs = new ChatbotHistory.Outputs { output = response.output }
                });
                AddBotMessage(response.output);
            }
            catch (NoConnectionOnRequestException)
            {
                // Both connection exceptions give the same no-connection text; they must stay
                // above the general catch, which gives the server-error text for anything else.
                ShowError(ChatErrorType.NoConnection);
            }
            catch (LostConnectionOnRequestException)
            {
                ShowError(ChatErrorType.NoConnection);
            }
            catch (Exception)
            {
                ShowError(ChatErrorType.ServerError);
            }
            finally
            {
                // Runs on every path, so the indicator never stays on after a reply or an error.
                ShowTypingIndicator = false;
            }
        }

        private void ShowError(ChatErrorType error)
        {
            AddBotMessage(error == ChatErrorType.NoConnection
                ? "Pas de connexion : connecte-toi à internet pour que je puisse te répondre."
                : "Oups, je n'ai pas pu te répondre. Réessaie dans un instant.");
        }

        private void AddBotMessage(string text)
        {
            Messages.Add(new TextMessage { Author = _bot, Text = text, DateTime = DateTime.Now });
        }
    }
}
