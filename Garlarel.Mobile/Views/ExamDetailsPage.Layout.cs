/*
 * Builds the exam details page in code: a bound results list whose header panels switch on bound
 * flags.
 */
using Garlarel.Mobile.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace Garlarel.Mobile.Views {
    public partial class ExamDetailsPage : BaseView, Garlarel.Mobile.Interfaces.INavigable {
        private void InitializeComponent() {
            string Translate(string key) => (string)new TranslateExtension { Text = key }.ProvideValue(null);
            object Resource(string key) => Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];

            Color primary = (Color)Resource("Primary");
            IValueConverter inverseBoolConverter = (IValueConverter)Resource("InverseBoolConverter");
            Color accent = Color.FromRgb(26, 188, 156);
            Color grey = Color.FromRgb(149, 165, 166);

            var extendedListView = new ExtendedListView();
            extendedListView.SetValue(Grid.RowProperty, 1);
            extendedListView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, new Binding("ExamResults"));
            extendedListView.HasUnevenRows = true;
            extendedListView.ItemSelected += ExamResultsListView_ItemSelected;
            extendedListView.SeparatorVisibility = SeparatorVisibility.Default;
            extendedListView.Margin = new Thickness(20d, 0d, 20d, 0d);

            var header = new StackLayout {
                Padding = new Thickness(0d, 20d, 0d, 20d),
                Spacing = 20d
            };

            // Intro panel for users without history
            var introPanel = new PancakeView {
                BackgroundColor = primary,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = new CornerRadius(20),
                Padding = new Thickness(20d, 20d, 20d, 30d)
            };
            introPanel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasNoHistory"));

            var introLayout = new StackLayout {
                VerticalOptions = LayoutOptions.Center,
                Spacing = 20d
            };
            introLayout.Children.Add(new Image {
                Source = "simulator_examdetails",
                Aspect = Aspect.AspectFit,
                WidthRequest = 100d,
                HeightRequest = 100d,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0d, 10d, 0d, 0d)
            });
            introLayout.Children.Add(new Label {
                Text = Translate("page_examdetails_title"),
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.White,
                FontSize = 22d,
                FontAttributes = FontAttributes.Bold
            });
            var introText = new StackLayout();
            introText.Children.Add(new Label {
                HorizontalTextAlignment = TextAlignment.Center,
                Text = Translate("page_examdetails_label_intro_part1"),
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.White
            });
            introText.Children.Add(new Label {
                HorizontalTextAlignment = TextAlignment.Center,
                Text = Translate("page_examdetails_label_intro_part2"),
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.White
            });
            introLayout.Children.Add(introText);

            var introStartButton = new Button {
                Text = Translate("page_examdetails_action_startexam"),
                BackgroundColor = Color.White,
                TextColor = primary,
                BorderRadius = 15
            };
            introStartButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPremiumUser"));
            introStartButton.SetBinding(Button.CommandProperty, new Binding("OpenSimulatorCommand"));
            introLayout.Children.Add(introStartButton);

            var introPremiumButton = new Button {
                Text = Translate("page_examdetails_action_gopremium"),
                BackgroundColor = Color.White,
                TextColor = primary,
                BorderRadius = 15
            };
            introPremiumButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPremiumUser") { Converter = inverseBoolConverter, FallbackValue = "true" });
            introPremiumButton.SetBinding(Button.CommandProperty, new Binding("OpenPayementsCommand"));
            introLayout.Children.Add(introPremiumButton);

            introPanel.Content = introLayout;
            header.Children.Add(introPanel);

            // Premium panel for users with history
            var premiumLayout = new StackLayout();
            premiumLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPremiumUser"));

            var premiumPanel = new PancakeView {
                BackgroundColor = primary,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = new CornerRadius(20),
                Padding = new Thickness(20d, 20d, 20d, 20d)
            };
            premiumPanel.SetValue(Grid.RowProperty, 0);
            premiumPanel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasHistory") { FallbackValue = "false" });

            var premiumContent = new StackLayout {
                Orientation = StackOrientation.Vertical,
                Spacing = 10d
            };
            premiumContent.SetValue(Grid.RowProperty, 0);
            premiumContent.Children.Add(new Label {
                Text = Translate("page_examdetails_title"),
                FontSize = 22d,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold
            });
            premiumContent.Children.Add(new Label {
                Text = Translate("page_examdetails_subtitle"),
                TextColor = Color.White
            });
            var premiumStartButton = new Button {
                Text = Translate("page_examdetails_action_startexam"),
                BackgroundColor = Color.White,
                TextColor = primary,
                BorderRadius = 15,
                Margin = new Thickness(0d, 10d, 0d, 0d)
            };
            premiumStartButton.SetBinding(Button.CommandProperty, new Binding("OpenSimulatorCommand"));
            premiumContent.Children.Add(premiumStartButton);

            premiumPanel.Content = premiumContent;
            premiumLayout.Children.Add(premiumPanel);
            header.Children.Add(premiumLayout);

            // Free mode panel
            var freePanel = new PancakeView {
                BackgroundColor = accent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = new CornerRadius(20),
                Padding = new Thickness(20d, 20d, 20d, 30d)
            };
            freePanel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPremiumUser") { Converter = inverseBoolConverter, FallbackValue = "false" });

            var freeLayout = new StackLayout { Spacing = 20d };
            freeLayout.Children.Add(new Label {
                Text = Translate("page_examdetails_title_freemode"),
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.White,
                FontSize = 22d,
                FontAttributes = FontAttributes.Bold
            });
            var freeText = new StackLayout();
            freeText.Children.Add(new Label {
                HorizontalTextAlignment = TextAlignment.Center,
                Text = Translate("page_examdetails_label_freemode_part1"),
                TextColor = Color.White
            });
            freeText.Children.Add(new Label {
                HorizontalTextAlignment = TextAlignment.Center,
                Text = Translate("page_examdetails_label_freemode_part2"),
                TextColor = Color.White
            });
            freeLayout.Children.Add(freeText);

            var freeButtons = new StackLayout { Spacing = 10d };
            var testSimulatorButton = new Button {
                Text = Translate("page_examdetails_action_testsimulator"),
                BackgroundColor = Color.White,
                TextColor = accent,
                BorderRadius = 15
            };
            testSimulatorButton.SetBinding(Button.CommandProperty, new Binding("OpenSimulatorCommand"));
            freeButtons.Children.Add(testSimulatorButton);

            var freePremiumButton = new Button {
                Text = Translate("page_examdetails_action_gopremium"),
                BackgroundColor = Color.White,
                TextColor = accent,
                BorderRadius = 15
            };
            freePremiumButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasHistory") { FallbackValue = "false" });
            freePremiumButton.SetBinding(Button.CommandProperty, new Binding("OpenPayementsCommand"));
            freeButtons.Children.Add(freePremiumButton);
            freeLayout.Children.Add(freeButtons);

            freePanel.Content = freeLayout;
            header.Children.Add(freePanel);

            // Last results summary
            var resultsLayout = new StackLayout();
            resultsLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasHistory") { FallbackValue = "false" });
            resultsLayout.Children.Add(new Label {
                Text = Translate("title_examsimulator_lastresults"),
                FontSize = 22d
            });

            var summaryGrid = new Grid {
                ColumnSpacing = 10d,
                Padding = new Thickness(10d)
            };
            summaryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            summaryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var attemptsPanel = new PancakeView {
                BackgroundColor = grey,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = new CornerRadius(20),
                Padding = new Thickness(15d, 15d, 15d, 25d)
            };
            var attemptsLayout = new StackLayout();
            attemptsLayout.Children.Add(new Label {
                Text = Translate("option_numberofattempts"),
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.White,
                FontSize = 12d,
                FontAttributes = FontAttributes.Bold
            });
            var countLabel = new Label {
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.White,
                FontSize = 22d,
                FontAttributes = FontAttributes.Bold
            };
            countLabel.SetBinding(Label.TextProperty, new Binding("CountMessage"));
            attemptsLayout.Children.Add(countLabel);
            attemptsPanel.Content = attemptsLayout;
            summaryGrid.Children.Add(attemptsPanel);

            var averagePanel = new PancakeView {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = new CornerRadius(20),
                Padding = new Thickness(15d, 15d, 15d, 25d)
            };
            averagePanel.SetBinding(VisualElement.BackgroundColorProperty, new Binding("AverageColor"));
            averagePanel.SetValue(Grid.ColumnProperty, 1);
            var averageLayout = new StackLayout();
            averageLayout.Children.Add(new Label {
                Text = Translate("option_currentaverage"),
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.White,
                FontSize = 12d,
                FontAttributes = FontAttributes.Bold
            });
            var averageLabel = new Label {
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.White,
                FontSize = 22d,
                FontAttributes = FontAttributes.Bold
            };
            averageLabel.SetBinding(Label.TextProperty, new Binding("AverageMessage"));
            averageLayout.Children.Add(averageLabel);
            averagePanel.Content = averageLayout;
            summaryGrid.Children.Add(averagePanel);

            resultsLayout.Children.Add(summaryGrid);
            header.Children.Add(resultsLayout);

            extendedListView.Header = header;

            extendedListView.ItemTemplate = CreateElementTemplate();

            Content = extendedListView;
        }
    }
}
