/*
 * Builds the progress page in code with two grids. One shows on HasProgress, with the success
 * gauge, a premium or promo strip, the advice list and an offline banner. The other shows on
 * HasNoProgress, with a sample gauge and an exercises button.
 */
using Garlarel.Mobile.Controls;
using Garlarel.Mobile.Interfaces;
using Garlarel.SDK;
using ImageCircle.Forms.Plugin.Abstractions;
using Syncfusion.SfGauge.XForms;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace Garlarel.Mobile.Views
{
    [XamlFilePath("Views\\ProgressPage.xaml")]
    public partial class ProgressPage : BaseView, INavigable
    {
        private static readonly Color AccentColor = Color.FromHex("#E96590");

        private static string Translate(string key)
        {
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        private void InitializeComponent()
        {
            BackgroundColor = (Color)Application.Current.Resources["LightBackgroundColor"];

            var mainLayout = new StackLayout();

            var progressGrid = new Grid { RowSpacing = 0 };
            progressGrid.SetBinding(VisualElement.IsVisibleProperty, "HasProgress");
            progressGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            progressGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            progressGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            progressGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var headerGrid = new Grid();
            Grid.SetRow(headerGrid, 0);
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(180) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var headerBackground = new BoxView
            {
                HeightRequest = 200,
                BackgroundColor = (Color)Application.Current.Resources["Primary"]
            };
            Grid.SetRow(headerBackground, 0);
            Grid.SetRowSpan(headerBackground, 3);
            Grid.SetColumnSpan(headerBackground, 2);
            headerGrid.Children.Add(headerBackground);

            var pictureLayout = new StackLayout { Margin = new Thickness(35, 20, 0, 20) };
            Grid.SetRow(pictureLayout, 0);
            Grid.SetRowSpan(pictureLayout, 3);
            var picture = new CircleImage
            {
                Aspect = Aspect.AspectFit,
                FillColor = Color.White,
                BorderColor = Color.Default,
                BorderThickness = 4f,
                HeightRequest = 120,
                WidthRequest = 120,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            picture.SetBinding(Image.SourceProperty, "Licence.PictureUrl");
            pictureLayout.Children.Add(picture);
            headerGrid.Children.Add(pictureLayout);

            var gaugeLayout = new StackLayout { Margin = new Thickness(20, 20, 0, 20) };
            Grid.SetRow(gaugeLayout, 0);
            Grid.SetRowSpan(gaugeLayout, 3);
            var successGauge = new SfCircularGauge
            {
                WidthRequest = 150,
                HeightRequest = 150,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            var successScale = new Scale
            {
                ShowLabels = false,
                ShowTicks = false,
                RimThickness = 20,
                RadiusFactor = 1,
                RimColor = Color.FromHex("#FFF6F9"),
                StartAngle = 90,
                SweepAngle = 360,
                StartValue = 0,
                EndValue = 100,
                Interval = 10
            };
            var successPointer = new RangePointer
            {
                Offset = 1,
                Thickness = 20,
                RangeCap = RangeCap.End,
                Color = AccentColor
            };
            successPointer.SetBinding(Pointer.ValueProperty, "SuccessAverage");
            successScale.Pointers.Add(successPointer);
            successGauge.Scales.Add(successScale);
            gaugeLayout.Children.Add(successGauge);
            headerGrid.Children.Add(gaugeLayout);

            var successOuterLayout = new StackLayout
            {
                HeightRequest = 180,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(successOuterLayout, 1);
            var successLayout = new StackLayout { VerticalOptions = LayoutOptions.CenterAndExpand };

            var successRateLabel = new Label
            {
                Text = Translate("page_progress_option_successrate"),
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label)),
                TextColor = Color.White
            };
            successLayout.Children.Add(successRateLabel);

            var successInfoLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 40,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White
            };
            successInfoLabel.SetBinding(Label.TextProperty, "SuccessInfo");
            successLayout.Children.Add(successInfoLabel);

            var profileButton = new Button
            {
                Margin = new Thickness(0, 10, 0, 0),
                Padding = new Thickness(5, 0, 5, 0),
                Text = Translate("page_progress_action_gotoprofile"),
                BackgroundColor = Color.White,
                TextColor = AccentColor,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                CornerRadius = 15
            };
            profileButton.SetBinding(VisualElement.IsVisibleProperty, "ShowAccount");
            profileButton.SetBinding(Button.CommandProperty, "OpenProfileCommand");
            successLayout.Children.Add(profileButton);

            successOuterLayout.Children.Add(successLayout);
            headerGrid.Children.Add(successOuterLayout);
            progressGrid.Children.Add(headerGrid);

            var premiumBackground = new BoxView
            {
                HeightRequest = 40,
                BackgroundColor = Color.Gray
            };
            Grid.SetRow(premiumBackground, 1);
            premiumBackground.SetBinding(VisualElement.IsVisibleProperty, "Profile.IsPremium");
            progressGrid.Children.Add(premiumBackground);

            var remainingDaysLabel = new Label
            {
                Padding = new Thickness(20, 0, 0, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.White
            };
            Grid.SetRow(remainingDaysLabel, 1);
            remainingDaysLabel.SetBinding(VisualElement.IsVisibleProperty, "Profile.IsPremium");
            remainingDaysLabel.SetBinding(Label.TextProperty, "RemainingDaysMessage");
            progressGrid.Children.Add(remainingDaysLabel);

            var promoBackground = new BoxView { BackgroundColor = AccentColor };
            Grid.SetRow(promoBackground, 1);
            promoBackground.SetBinding(VisualElement.IsVisibleProperty, "ShowPromo");
            progressGrid.Children.Add(promoBackground);

            var promoGrid = new Grid();
            Grid.SetRow(promoGrid, 1);
            promoGrid.SetBinding(VisualElement.IsVisibleProperty, "ShowPromo");
            promoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            promoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(200) });
            promoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var promoLabel = new Label
            {
                Padding = new Thickness(20, 0, 0, 0),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                Text = Translate("page_progress_label_promoavailable"),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.White
            };
            promoGrid.Children.Add(promoLabel);

            var offerButton = new Button
            {
                Margin = new Thickness(0, 10, 0, 10),
                Padding = new Thickness(5, 0, 5, 0),
                Text = Translate("page_progress_action_gotooffer"),
                BackgroundColor = Color.White,
                TextColor = AccentColor,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                BorderRadius = 15
            };
            Grid.SetColumn(offerButton, 1);
            offerButton.SetBinding(Button.CommandProperty, "OpenPaymentsCommand");
            promoGrid.Children.Add(offerButton);
            progressGrid.Children.Add(promoGrid);

            var advisesList = new ExtendedListView
            {
                Margin = new Thickness(10, 0, 20, 0),
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.Default
            };
            Grid.SetRow(advisesList, 2);
            advisesList.SetBinding(ListView.ItemsSourceProperty, "AdvisesList");
            advisesList.SetBinding(ExtendedListView.ItemTappedCommandProperty, "OpenAdviseCommand");

            var advisesHeader = new StackLayout { Padding = new Thickness(20, 30, 0, 20) };
            var advisesTitle = new Label
            {
                Text = Translate("page_progress_title_advises"),
                FontSize = 22,
                FontAttributes = FontAttributes.Bold
            };
            advisesHeader.Children.Add(advisesTitle);
            var advisesSubtitle = new Label
            {
                Text = Translate("page_progress_subtitle_advises"),
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label))
            };
            advisesHeader.Children.Add(advisesSubtitle);
            advisesList.Header = advisesHeader;

            advisesList.ItemTemplate = CreateAdviseTemplate();
            progressGrid.Children.Add(advisesList);

            var offlineBloc = new PancakeView
            {
                BackgroundColor = Color.FromHex("#FF7979"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(4),
                Margin = new Thickness(0, 3, 0, 0)
            };
            Grid.SetRow(offlineBloc, 3);
            offlineBloc.SetBinding(VisualElement.IsVisibleProperty, "IsOffline");

            var offlineLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 2,
                Padding = new Thickness(5, 0, 0, 0)
            };
            var offlineTitle = new Label
            {
                Text = Translate("message_offline_title"),
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold
            };
            offlineLayout.Children.Add(offlineTitle);
            var offlineMessage = new Label
            {
                Text = Translate("message_offline_connecttorefresh"),
                TextColor = Color.White,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            offlineLayout.Children.Add(offlineMessage);
            offlineBloc.Content = offlineLayout;
            notConnectedBloc = offlineBloc;
            progressGrid.Children.Add(offlineBloc);

            mainLayout.Children.Add(progressGrid);

            var noProgressGrid = new Grid { VerticalOptions = LayoutOptions.CenterAndExpand };
            noProgressGrid.SetBinding(VisualElement.IsVisibleProperty, "HasNoProgress");
            noProgressGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            noProgressGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            noProgressGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var readyLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(10, 20, 10, 20),
                Margin = new Thickness(10, 0, 10, 0),
                Spacing = 20
            };
            Grid.SetRow(readyLayout, 0);

            var readyTitle = new Label
            {
                Text = Translate("page_progress_title_ruready"),
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)),
                FontAttributes = FontAttributes.Bold
            };
            readyLayout.Children.Add(readyTitle);

            double mediumSpanSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            var readyText = new FormattedString();
            readyText.Spans.Add(new Span { FontSize = mediumSpanSize, Text = Translate("page_progress_label_ruready_part1") });
            readyText.Spans.Add(new Span { FontSize = mediumSpanSize, Text = " " });
            readyText.Spans.Add(new Span { FontSize = mediumSpanSize, Text = Translate("page_progress_label_ruready_part2") });
            readyText.Spans.Add(new Span { FontSize = mediumSpanSize, Text = " " });
            readyText.Spans.Add(new Span { FontSize = mediumSpanSize, Text = Translate("page_progress_label_ruready_part3"), FontAttributes = FontAttributes.Bold });
            readyText.Spans.Add(new Span { FontSize = mediumSpanSize, Text = "." });

            var readyLabel = new Label
            {
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalTextAlignment = TextAlignment.Center,
                FormattedText = readyText
            };
            readyLayout.Children.Add(readyLabel);
            noProgressGrid.Children.Add(readyLayout);

            var logoLayout = new StackLayout();
            Grid.SetRow(logoLayout, 1);
            var logo = new Image
            {
                Source = "app_codegpt",
                Aspect = Aspect.AspectFit,
                HeightRequest = 80,
                WidthRequest = 80,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(2, 0, 0, 10)
            };
            logoLayout.Children.Add(logo);
            noProgressGrid.Children.Add(logoLayout);

            var sampleGaugeLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(10, 0, 10, 0)
            };
            Grid.SetRow(sampleGaugeLayout, 1);
            sampleGaugeLayout.SetBinding(VisualElement.IsVisibleProperty, "HasNoProgress");
            var sampleGauge = new SfCircularGauge
            {
                WidthRequest = 150,
                HeightRequest = 150
            };
            var sampleScale = new Scale
            {
                ShowLabels = false,
                ShowTicks = false,
                RimThickness = 25,
                RadiusFactor = 1,
                RimColor = Color.FromHex("#FFE3F0"),
                StartAngle = 90,
                SweepAngle = 360,
                StartValue = 0,
                EndValue = 100,
                Interval = 10,
                Direction = ScaleDirection.Clockwise
            };
            var samplePointer = new RangePointer
            {
                Offset = 1,
                Thickness = 25,
                RangeCap = RangeCap.None,
                Color = AccentColor
            };
            samplePointer.SetBinding(Pointer.ValueProperty, "SuccessAverageFake");
            sampleScale.Pointers.Add(samplePointer);
            sampleGauge.Scales.Add(sampleScale);
            sampleGaugeLayout.Children.Add(sampleGauge);
            noProgressGrid.Children.Add(sampleGaugeLayout);

            var exercicesLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(5, 0, 5, 0),
                Padding = new Thickness(15, 0, 15, 0),
                Spacing = 20
            };
            Grid.SetRow(exercicesLayout, 2);
            exercicesLayout.SetBinding(VisualElement.IsVisibleProperty, "HasNoProgress");

            var sampleGaugeLabel = new Label
            {
                Text = Translate("page_progress_label_fakejauge"),
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            exercicesLayout.Children.Add(sampleGaugeLabel);

            var exercicesButton = new Button
            {
                Margin = new Thickness(0, 10, 0, 0),
                Text = Translate("page_progress_action_gotoexercices"),
                BackgroundColor = AccentColor,
                TextColor = Color.White,
                HeightRequest = 50,
                BorderRadius = 15
            };
            exercicesButton.SetBinding(Button.CommandProperty, "GoToExercicesPageCommand");
            exercicesLayout.Children.Add(exercicesButton);
            noProgressGrid.Children.Add(exercicesLayout);

            mainLayout.Children.Add(noProgressGrid);

            Content = mainLayout;
        }
    }
}
