/*
 * Builds the exams page entirely in code: a scrolling column with a header and three exam cards,
 * sitting above an offline banner. Every dynamic part is a string-path binding resolved later
 * against the ExamsViewModel that the constructor assigns, so the property names here must match
 * that view model exactly. This covers visibility, border and progress colours, progress values
 * and button commands. The smart and ultimate cards share a two-row status grid, where a progress
 * row and a start button swap on an availability flag. Static helpers supply the card shells,
 * images, titles, buttons, inverted bindings, app resources and translated strings.
 */
using Syncfusion.XForms.ProgressBar;
using Garlarel.Mobile.Helpers;
using Garlarel.Mobile.ViewModels;
using Garlarel.Mobile.Interfaces;

using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace Garlarel.Mobile.Views
{
    public partial class ExamsPage : BaseView, INavigable
    {
        /// <summary>
        /// Used for the smart card's progress bar, in-progress label and percentage text.
        /// HighlightTrackColor fills the empty part of that bar.
        /// </summary>
        private static readonly Color HighlightColor = Color.FromHex("#F1C40F");
        private static readonly Color HighlightTrackColor = Color.FromHex("#F5EDD2");
        /// <summary>
        /// Background of the offline banner.
        /// </summary>
        private static readonly Color OfflineColor = Color.FromHex("#FF7979");

        /// <summary>
        /// Builds the whole layout under the name the constructor calls. It reads app resources and
        /// translations, so Application.Current must have its resources loaded before the page is
        /// constructed. The root grid has a Star row for the scrolling content and an Auto row for
        /// the offline banner, which CreateOfflineBloc places in row 1.
        /// </summary>
        private void InitializeComponent()
        {
            BackgroundColor = GetResource<Color>("LightBackgroundColor");

            var rootGrid = new Grid();
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var contentStack = new StackLayout { Padding = new Thickness(10, 20, 10, 20), Spacing = 20 };

            var headerStack = new StackLayout { Margin = new Thickness(30, 10, 0, 20) };
            headerStack.Children.Add(new Label
            {
                Text = Translate("page_exams_title"),
                FontSize = 24,
                FontAttributes = FontAttributes.Bold
            });
            headerStack.Children.Add(new Label
            {
                Text = Translate("page_exams_subtitle"),
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label))
            });
            contentStack.Children.Add(headerStack);

            contentStack.Children.Add(CreateClassicExamBloc());
            contentStack.Children.Add(CreateSmartExamBloc());
            contentStack.Children.Add(CreateUltimateExamBloc());

            rootGrid.Children.Add(new ScrollView { Content = contentStack });

            var notConnectedBloc = CreateOfflineBloc();
            rootGrid.Children.Add(notConnectedBloc);

            Content = rootGrid;
        }

        /// <summary>
        /// The classic card has a fixed light-gray border and no availability state. Its plain
        /// two-column grid puts the image in the Auto column and the title, description and
        /// StartExamCommand button in the Star column.
        /// </summary>
        private static PancakeView CreateClassicExamBloc()
        {
            var bloc = CreateExamBloc();
            bloc.Border = new Border { Thickness = 2, Color = Color.LightGray };

            var grid = new Grid { ColumnSpacing = 10, Padding = new Thickness(10) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var imageStack = CreateExamImage("simulators_exam");
            Grid.SetColumn(imageStack, 0);
            grid.Children.Add(imageStack);

            var textStack = new StackLayout();
            Grid.SetColumn(textStack, 1);
            textStack.Children.Add(CreateExamTitle("page_exams_title_classicexam"));
            textStack.Children.Add(new Label { Text = Translate("page_exams_label_classicexam") });
            // Button captions are passed as literal text, not translation keys, so they never go
            // through Translate.
            textStack.Children.Add(CreateActionButton("M'évaluer", "StartExamCommand"));
            grid.Children.Add(textStack);

            bloc.Content = WrapInBlocStack(grid);
            return bloc;
        }

        /// <summary>
        /// The border colour and row 1 of the smart card follow the view model. While
        /// IsSmartExamAvailable is false, the in-progress label and the progress bar show. While it
        /// is true, the start button shows instead. Both sides bind the same flag, one through the
        /// inverse converter, so they switch together when the view model raises a change.
        /// </summary>
        private static PancakeView CreateSmartExamBloc()
        {
            var bloc = CreateExamBloc();
            var border = new Border { Thickness = 2 };
            border.SetBinding(Border.ColorProperty, "SmartExamAvailabilityColor");
            bloc.Border = border;

            var grid = CreateStatusGrid();

            var imageStack = CreateExamImage("simulators_smart");
            Grid.SetRow(imageStack, 0);
            // Spanning both rows keeps the image beside the text row and the progress-or-button
            // row.
            Grid.SetRowSpan(imageStack, 2);
            Grid.SetColumn(imageStack, 0);
            grid.Children.Add(imageStack);

            var textStack = new StackLayout();
            Grid.SetRow(textStack, 0);
            Grid.SetColumn(textStack, 1);
            // Spanning the Star column and the trailing Auto column gives the description the full
            // width to the right of the image.
            Grid.SetColumnSpan(textStack, 2);
            textStack.Children.Add(CreateExamTitle("page_exams_title_smartexam"));
            textStack.Children.Add(new Label { Text = Translate("page_exams_label_smartexam") });
            var inProgressLabel = new Label { TextColor = HighlightColor };
            inProgressLabel.SetBinding(IsVisibleProperty, CreateInverseBinding("IsSmartExamAvailable"));
            inProgressLabel.Text = Translate("page_exams_label_smartexam_inprogress");
            textStack.Children.Add(inProgressLabel);
            grid.Children.Add(textStack);

            var progressStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 10, 0, 0)
            };
            progressStack.SetBinding(IsVisibleProperty, CreateInverseBinding("IsSmartExamAvailable"));
            // This shares row 1, column 1 with buttonStack. Their opposite bindings on
            // IsSmartExamAvailable let only one of them show once the flag resolves.
            Grid.SetRow(progressStack, 1);
            Grid.SetColumn(progressStack, 1);
            var progressBar = new SfLinearProgressBar();
            // Progress binds straight to the percentage against the bar's default maximum, so a
            // value of 40 fills the bar to 40%.
            progressBar.SetBinding(SfLinearProgressBar.ProgressProperty, "SmartExamAvailabilityPercentage");
            progressBar.TrackHeight = 20;
            progressBar.CornerRadius = 20;
            progressBar.ProgressColor = HighlightColor;
            progressBar.TrackColor = HighlightTrackColor;
            progressBar.VerticalOptions = LayoutOptions.FillAndExpand;
            progressStack.Children.Add(progressBar);
            grid.Children.Add(progressStack);

            // The number and the "%" sign are separate labels in a horizontal stack with zero
            // spacing, so a value of 40 reads as "40%".
            var percentageStack = new StackLayout
            {
                Padding = new Thickness(0, 10, 0, 10),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            Grid.SetRow(percentageStack, 1);
            Grid.SetColumn(percentageStack, 2);
            var percentageLabel = new Label { TextColor = HighlightColor };
            percentageLabel.SetBinding(Label.TextProperty, "SmartExamAvailabilityPercentage");
            percentageStack.Children.Add(percentageLabel);
            percentageStack.Children.Add(new Label { Text = "%", TextColor = HighlightColor });
            grid.Children.Add(percentageStack);

            var buttonStack = new StackLayout();
            Grid.SetRow(buttonStack, 1);
            Grid.SetColumn(buttonStack, 1);
            Grid.SetColumnSpan(buttonStack, 2);
            // This is the direct counterpart of the inverse bindings above: the start button shows
            // only while IsSmartExamAvailable is true.
            buttonStack.SetBinding(IsVisibleProperty, "IsSmartExamAvailable");
            buttonStack.Children.Add(CreateActionButton("M'améliorer", "StartSmartExamCommand"));
            grid.Children.Add(buttonStack);

            bloc.Content = WrapInBlocStack(grid);
            return bloc;
        }

        /// <summary>
        /// Uses the same status layout as the smart card. Here, though, the whole card's visibility
        /// follows IsUltimateExamVisible, and the colours, maximum, score and messages all come
        /// from the view model rather than from static colours.
        /// </summary>
        private static PancakeView CreateUltimateExamBloc()
        {
            var bloc = CreateExamBloc();
            bloc.SetBinding(IsVisibleProperty, "IsUltimateExamVisible");
            var border = new Border { Thickness = 2 };
            border.SetBinding(Border.ColorProperty, "UltimateExamBlocColor");
            bloc.Border = border;

            var grid = CreateStatusGrid();

            var imageStack = CreateExamImage("simulators_ultimate");
            Grid.SetRow(imageStack, 0);
            Grid.SetRowSpan(imageStack, 2);
            Grid.SetColumn(imageStack, 0);
            grid.Children.Add(imageStack);

            var textStack = new StackLayout();
            Grid.SetRow(textStack, 0);
            Grid.SetColumn(textStack, 1);
            Grid.SetColumnSpan(textStack, 2);
            textStack.Children.Add(CreateExamTitle("page_exams_title_ultimatetest"));
            textStack.Children.Add(new Label { Text = Translate("page_exams_label_testultimate") });
            var availabilityLabel = new Label();
            availabilityLabel.SetBinding(IsVisibleProperty, CreateInverseBinding("IsUltimateExamAvailable"));
            availabilityLabel.SetBinding(Label.TextColorProperty, "UltimateExamProgressColor");
            availabilityLabel.SetBinding(Label.TextProperty, "UltimateExamAvailabilityMessage");
            textStack.Children.Add(availabilityLabel);
            grid.Children.Add(textStack);

            var progressStack = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand };
            progressStack.SetBinding(IsVisibleProperty, CreateInverseBinding("IsUltimateExamAvailable"));
            Grid.SetRow(progressStack, 1);
            Grid.SetColumn(progressStack, 1);
            var progressBar = new SfLinearProgressBar();
            // When UltimateExamAvailabilityMax cannot be resolved, the maximum falls back to 10,
            // so a score of 7 fills the bar to 70%.
            progressBar.SetBinding(SfLinearProgressBar.MaximumProperty, new Binding("UltimateExamAvailabilityMax") { FallbackValue = "10" });
            progressBar.SetBinding(SfLinearProgressBar.ProgressProperty, "UltimateExamAvailabilityScore");
            progressBar.TrackHeight = 20;
            progressBar.CornerRadius = 20;
            progressBar.SetBinding(SfLinearProgressBar.ProgressColorProperty, "UltimateExamProgressColor");
            progressBar.SetBinding(SfLinearProgressBar.TrackColorProperty, "UltimateExamTrackColor");
            progressBar.VerticalOptions = LayoutOptions.FillAndExpand;
            progressStack.Children.Add(progressBar);
            grid.Children.Add(progressStack);

            var scoreStack = new StackLayout
            {
                Padding = new Thickness(0, 0, 0, 10),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 0
            };
            // The score message sits where the smart card shows its percentage and takes the same
            // progress colour as the bar.
            Grid.SetRow(scoreStack, 1);
            Grid.SetColumn(scoreStack, 2);
            var scoreLabel = new Label();
            scoreLabel.SetBinding(Label.TextProperty, "UltimateExamAvailabilityScoreMessage");
            scoreLabel.SetBinding(Label.TextColorProperty, "UltimateExamProgressColor");
            scoreStack.Children.Add(scoreLabel);
            grid.Children.Add(scoreStack);

            var buttonStack = new StackLayout();
            Grid.SetRow(buttonStack, 1);
            Grid.SetColumn(buttonStack, 1);
            Grid.SetColumnSpan(buttonStack, 2);
            // Like the smart card, this shows only while the availability flag is true, opposite
            // the progress row that shares its cell.
            buttonStack.SetBinding(IsVisibleProperty, "IsUltimateExamAvailable");
            buttonStack.Children.Add(CreateActionButton("Je suis prêt !", "StartUltimateExamCommand"));
            grid.Children.Add(buttonStack);

            bloc.Content = WrapInBlocStack(grid);
            return bloc;
        }

        /// <summary>
        /// A red banner in the root grid's Auto row 1, shown only while IsOffline is true. Its
        /// second line uses tail truncation, which keeps it to one line.
        /// </summary>
        private static PancakeView CreateOfflineBloc()
        {
            var bloc = new PancakeView();
            Grid.SetRow(bloc, 1);
            bloc.SetBinding(IsVisibleProperty, "IsOffline");
            bloc.BackgroundColor = OfflineColor;
            bloc.HorizontalOptions = LayoutOptions.FillAndExpand;
            bloc.Padding = new Thickness(4);
            bloc.Margin = new Thickness(0, 3, 0, 0);

            var stack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 2,
                Padding = new Thickness(5, 0, 0, 0)
            };
            stack.Children.Add(new Label
            {
                Text = Translate("message_offline_title"),
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold
            });
            stack.Children.Add(new Label
            {
                Text = Translate("message_offline_connecttorefresh"),
                TextColor = Color.White,
                LineBreakMode = LineBreakMode.TailTruncation
            });

            bloc.Content = stack;
            return bloc;
        }

        /// <summary>
        /// Shared card shell: rounded, full width, and top-aligned so each card keeps its natural
        /// height in the stack. Callers add the border and content.
        /// </summary>
        private static PancakeView CreateExamBloc()
        {
            return new PancakeView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                CornerRadius = 20,
                Padding = new Thickness(10)
            };
        }

        /// <summary>
        /// Three columns (Auto image, Star text, Auto trailing value) and two Auto rows: row 0
        /// holds the title and description, and row 1 holds progress or a button.
        /// </summary>
        private static Grid CreateStatusGrid()
        {
            var grid = new Grid { ColumnSpacing = 10, Padding = new Thickness(10) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            return grid;
        }

        /// <summary>
        /// Wraps a card's grid in a vertical stack that becomes the card's content.
        /// </summary>
        private static StackLayout WrapInBlocStack(Grid grid)
        {
            var stack = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 10 };
            Grid.SetRow(stack, 0);
            stack.Children.Add(grid);
            return stack;
        }

        /// <summary>
        /// The string source converts implicitly to an image source. The 15-unit right margin
        /// separates the 80x80 image from the text column.
        /// </summary>
        private static StackLayout CreateExamImage(string source)
        {
            var stack = new StackLayout();
            var image = new Image
            {
                Source = source,
                Aspect = Aspect.AspectFit,
                WidthRequest = 80,
                HeightRequest = 80,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 15, 0)
            };
            Grid.SetColumn(image, 0);
            stack.Children.Add(image);
            return stack;
        }

        private static Label CreateExamTitle(string key)
        {
            return new Label
            {
                Text = Translate(key),
                FontSize = 22,
                FontAttributes = FontAttributes.Bold
            };
        }

        /// <summary>
        /// The command is bound by path on the page's binding context, so the named command must
        /// exist on the view model, or the button has no command to run.
        /// </summary>
        private static Button CreateActionButton(string text, string commandPath)
        {
            var button = new Button
            {
                Margin = new Thickness(0, 10, 0, 0),
                Text = text
            };
            button.SetBinding(Button.CommandProperty, commandPath);
            button.BackgroundColor = GetResource<Color>("Primary");
            button.TextColor = Color.White;
            button.BorderRadius = 15;
            return button;
        }

        /// <summary>
        /// Passes a bool through the app's InverseBoolConverter, so true in the view model hides
        /// the element. The FallbackValue of "true" applies when the path cannot be resolved.
        /// </summary>
        private static Binding CreateInverseBinding(string path)
        {
            return new Binding(path, converter: GetResource<IValueConverter>("InverseBoolConverter"))
            {
                FallbackValue = "true"
            };
        }

        /// <summary>
        /// Reads the application-level resource dictionary and casts the result. A missing key or a
        /// wrong type throws instead of yielding a default.
        /// </summary>
        private static T GetResource<T>(string key)
        {
            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// Calls the markup extension's ProvideValue directly with a null service provider. Texts
        /// are therefore fixed when the page is built and do not follow a later language change.
        /// </summary>
        private static string Translate(string key)
        {
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }
    }
}
