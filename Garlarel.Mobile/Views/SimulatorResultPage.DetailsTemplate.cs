/*
 * Defines the row template for the simulator results list, one cell per SimulatorResultDetailsDto.
 * Each cell is a grid with two auto-height rows and three columns: a fixed 80-unit picture column,
 * a star column and an auto column. The picture fills column 0 across both rows. The chapter title
 * sits on the first row across columns 1 and 2. The second row holds a score bar in the star
 * column and a good/total answer count in the auto column.
 */
using Garlarel.Mobile.Controls;
using Garlarel.Mobile.Helpers;
using Garlarel.Mobile.Interfaces;
using Garlarel.Mobile.ViewModels;
using Garlarel.SDK;
using Garlarel.SDK.Models;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.ProgressBar;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Garlarel.Mobile.Views
{
    public partial class SimulatorResultPage : CustomContentPage, INavigable
    {
        /// <summary>
        /// This teal colours both the filled part of the score bar and the answer-count labels, so
        /// the two read as one result.
        /// </summary>
        private static readonly Color GoodAnswerColor = Color.FromHex("#1ABC9C");
        /// <summary>
        /// Colours the unfilled remainder of each score bar.
        /// </summary>
        private static readonly Color TrackColor = Color.FromHex("#E9648E");

        /// <summary>
        /// This is an instance method, and the constructor assigns its result to
        /// DetailsListView.ItemTemplate after InitializeComponent has created that list.
        /// </summary>
        private DataTemplate CreateResultDetailsTemplate()
        {
            // The factory runs for each cell the list creates, so every row gets its own controls.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    ColumnSpacing = 10,
                    RowSpacing = 10,
                    Padding = new Thickness(10)
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var picture = new Image
                {
                    Aspect = Aspect.AspectFit,
                    WidthRequest = 60,
                    HeightRequest = 60,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, 0, 20, 0)
                };
                picture.SetBinding(Image.SourceProperty, nameof(SimulatorResultDetailsDto.Picture));
                // Spanning both rows keeps the picture vertically centred beside the title and the
                // score line.
                Grid.SetRowSpan(picture, 2);
                Grid.SetColumn(picture, 0);
                grid.Children.Add(picture);

                var chapterLayout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(chapterLayout, 0);
                Grid.SetColumn(chapterLayout, 1);
                // The chapter title spans columns 1 and 2, so a long title can also use the width
                // that the answer count takes on the row below.
                Grid.SetColumnSpan(chapterLayout, 2);

                var chapterLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    FontAttributes = FontAttributes.Bold
                };
                chapterLabel.SetBinding(Label.TextProperty, nameof(SimulatorResultDetailsDto.Chapter));
                chapterLayout.Children.Add(chapterLabel);
                grid.Children.Add(chapterLayout);

                var scoreBar = new SfLinearProgressBar
                {
                    TrackHeight = 20,
                    CornerRadius = 20,
                    ProgressColor = GoodAnswerColor,
                    EasingEffect = EasingEffects.SinInOut,
                    TrackColor = TrackColor
                };
                Grid.SetRow(scoreBar, 1);
                Grid.SetColumn(scoreBar, 1);
                // The bar's fill tracks AverageScore directly, and SinInOut eases the movement
                // when the value changes.
                scoreBar.SetBinding(ProgressBarBase.ProgressProperty, nameof(SimulatorResultDetailsDto.AverageScore));
                grid.Children.Add(scoreBar);

                var answersLayout = new StackLayout
                {
                    Padding = new Thickness(0, 0, 0, 10),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0
                };
                Grid.SetRow(answersLayout, 1);
                // The auto column sizes itself to the answer count, and the star column gives the
                // score bar whatever width is left.
                Grid.SetColumn(answersLayout, 2);

                var goodAnswersLabel = new Label { TextColor = GoodAnswerColor };
                goodAnswersLabel.SetBinding(Label.TextProperty, nameof(SimulatorResultDetailsDto.NbrOfGoodAnswers));
                answersLayout.Children.Add(goodAnswersLabel);

                // With zero spacing the three labels read as one string, e.g. NbrOfGoodAnswers 7
                // and NbrOfQuestions 10 show as 7/10.
                answersLayout.Children.Add(new Label { Text = "/", TextColor = GoodAnswerColor });

                var questionsLabel = new Label { TextColor = GoodAnswerColor };
                questionsLabel.SetBinding(Label.TextProperty, nameof(SimulatorResultDetailsDto.NbrOfQuestions));
                answersLayout.Children.Add(questionsLabel);

                grid.Children.Add(answersLayout);

                return new ViewCell { View = grid };
            });
        }
    }
}
