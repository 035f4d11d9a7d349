/*
 * Builds the chat page in code: it creates its own ChatViewModel as binding context and binds the
 * page title and the chat control's messages, current user, send command and typing indicator to
 * it by property name.
 */
using Garlarel.Mobile.ViewModels;
using Syncfusion.XForms.Chat;
using Xamarin.Forms;

namespace Garlarel.Mobile.Views
{
    public class ChatPage : BaseView
    {
        public ChatPage()
        {
            BindingContext = new ChatViewModel();
            this.SetBinding(TitleProperty, nameof(ChatViewModel.Title));

            var chat = new SfChat();
            chat.SetBinding(SfChat.MessagesProperty, nameof(ChatViewModel.Messages));
            chat.SetBinding(SfChat.CurrentUserProperty, nameof(ChatViewModel.CurrentUser));
            chat.SetBinding(SfChat.SendMessageCommandProperty, nameof(ChatViewModel.SendMessageCommand));
            chat.SetBinding(SfChat.ShowTypingIndicatorProperty, nameof(ChatViewModel.ShowTypingIndicator));
            Content = chat;
        }
    }
}
