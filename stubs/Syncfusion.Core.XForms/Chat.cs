// Stand-in for Syncfusion.SfChat.XForms: a chat view (messages, an entry and a send button) and its resource manager.
using System;
using System.Collections.ObjectModel;
using System.Resources;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.XForms
{
    /// <summary>
    /// Setting Manager has no effect here because nothing reads it, and the send button keeps a
    /// fixed label, whereas the library takes its texts from this manager.
    /// </summary>
    public static class ChatResourceManager
    {
        public static ResourceManager Manager { get; set; }
    }
}

namespace Syncfusion.XForms.Chat
{
    public class Author
    {
        public string Name { get; set; }
        public string Avatar { get; set; }
    }

    public class TextMessage
    {
        public Author Author { get; set; }
        public string Text { get; set; }
        public DateTime DateTime { get; set; }
    }

    public class SfChat : ContentView
    {
        public static readonly BindableProperty MessagesProperty = BindableProperty.Create(nameof(Messages), typeof(ObservableCollection<object>), typeof(SfChat),
            propertyChanged: (b, o, n) => BindableLayout.SetItemsSource(((SfChat)b).messageList, (ObservableCollection<object>)n));
        public static readonly BindableProperty CurrentUserProperty = BindableProperty.Create(nameof(CurrentUser), typeof(Author), typeof(SfChat));
        public static readonly BindableProperty SendMessageCommandProperty = BindableProperty.Create(nameof(SendMessageCommand), typeof(ICommand), typeof(SfChat));
        public static readonly BindableProperty ShowTypingIndicatorProperty = BindableProperty.Create(nameof(ShowTypingIndicator), typeof(bool), typeof(SfChat), false,
            propertyChanged: (b, o, n) => ((SfChat)b).typingLabel.IsVisible = (bool)n);

        readonly StackLayout messageList = new StackLayout();
        readonly Label typingLabel = new Label { Text = "…", IsVisible = false };
        readonly Entry editor = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand };

        public SfChat()
        {
            // Each message shows only its author's name and its text, with no avatar, time or
            // bubble, unlike the library's chat view.
            BindableLayout.SetItemTemplate(messageList, new DataTemplate(() =>
            {
                var author = new Label();
                author.SetBinding(Label.TextProperty, "Author.Name");
                var text = new Label();
                text.SetBinding(Label.TextProperty, "Text");
                return new StackLayout { Spacing = 0, Children = { author, text } };
            }));
            var send = new Button { Text = "Envoyer" };
            send.Clicked += (s, e) => Send();
            editor.Completed += (s, e) => Send();
            Content = new StackLayout
            {
                Children =
                {
                    new ScrollView { Content = messageList, VerticalOptions = LayoutOptions.FillAndExpand },
                    typingLabel,
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { editor, send } }
                }
            };
        }

        public ObservableCollection<object> Messages { get => (ObservableCollection<object>)GetValue(MessagesProperty); set => SetValue(MessagesProperty, value); }
        public Author CurrentUser { get => (Author)GetValue(CurrentUserProperty); set => SetValue(CurrentUserProperty, value); }
        public ICommand SendMessageCommand { get => (ICommand)GetValue(SendMessageCommandProperty); set => SetValue(SendMessageCommandProperty, value); }
        public bool ShowTypingIndicator { get => (bool)GetValue(ShowTypingIndicatorProperty); set => SetValue(ShowTypingIndicatorProperty, value); }

        void Send()
        {
            if (string.IsNullOrWhiteSpace(editor.Text))
                return;
            var message = new TextMessage { Author = CurrentUser, Text = editor.Text, DateTime = DateTime.Now };
            editor.Text = string.Empty;
            Messages?.Add(message);
            if (SendMessageCommand?.CanExecute(message) == true)
                SendMessageCommand.Execute(message);
        }
    }
}
