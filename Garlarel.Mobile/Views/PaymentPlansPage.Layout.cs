/*
 * Builds the payment plans page in code: a promotional pack, three regular packs and a
 * pending-purchase notice. Each pack is a bordered card with an image, text and a buy button that
 * swaps for a spinner while its loading flag is set. The plan list and the notice bind
 * ShowPendingPurchaseButton in opposite senses, so the page shows one or the other.
 */
using Garlarel.Mobile.Interfaces;
using Garlarel.Mobile.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PancakeView;

namespace Garlarel.Mobile.Views
{
    public partial class PaymentPlansPage : BaseView, INavigable
    {
        static readonly Color PromoColor = Color.FromHex("#FF5249");
        static readonly Color PackColor = Color.FromHex("#4D7EB7");
        static readonly Color PendingColor = Color.FromHex("#FF7979");

        /// <summary>
        /// Holds the pending-purchase card built in InitializeComponent.
        /// </summary>
        PancakeView premiumBloc;

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// With the fallback values, an unresolvable ShowPendingPurchaseButton leaves the plans
        /// visible and the notice hidden. Each pack passes one loading property to both loading
        /// paths of CreatePackActions.
        /// </summary>
        private void InitializeComponent()
        {
            var inverseBoolConverter = (IValueConverter)Application.Current.Resources["InverseBoolConverter"];

            // Promotional offer
            var promoLayout = new StackLayout();
            promoLayout.Children.Add(CreateSectionTitle("page_payementplans_title_1"));
            promoLayout.Children.Add(CreatePackCard(PromoColor, "package_promo",
                CreatePackTitle("page_payementplans_title_promo", PromoColor),
                new Label { Text = Translate("page_payementplans_promo_description_part1") },
                new Label { Text = Translate("page_payementplans_promo_description_part2") },
                new Label { Text = Translate("page_payementplans_promo_info"), FontAttributes = FontAttributes.Bold },
                CreatePackActions("page_payementplans_promo_price", "StartSlowPackCommand", "SlowLoading", "SlowLoading", PromoColor, inverseBoolConverter)));

            // Regular plans
            var packsLayout = new StackLayout();
            packsLayout.Children.Add(CreateSectionTitle("page_payementplans_title_2"));

            var oneDayCard = CreatePackCard(PackColor, "package_oneday",
                CreatePackTitle("page_payementplans_oneday_title", PackColor),
                new Label { Text = Translate("page_payementplans_oneday_description") },
                CreatePackActions("page_payementplans_oneday_price", "StartOneDayPackCommand", "OneDayLoading", "OneDayLoading", PackColor, inverseBoolConverter));
            oneDayCard.Margin = new Thickness(0, 0, 0, 15);
            packsLayout.Children.Add(oneDayCard);

            var fastCard = CreatePackCard(PackColor, "package_fast",
                CreatePackTitle("page_payementplans_fast_title", PackColor),
                new Label { Text = Translate("page_payementplans_fast_description") },
                CreatePackActions("page_payementplans_fast_prince", "StartFastPackCommand", "FastLoading", "FastLoading", PackColor, inverseBoolConverter));
            fastCard.Margin = new Thickness(0, 0, 0, 15);
            packsLayout.Children.Add(fastCard);

            packsLayout.Children.Add(CreatePackCard(PackColor, "package_slow",
                CreatePackTitle("page_payementplans_slow_title", PackColor),
                new Label { Text = Translate("page_payementplans_slow_description") },
                CreatePackActions("page_payementplans_slow_price", "StartUltimatePackCommand", "UltimateLoading", "UltimateLoading", PackColor, inverseBoolConverter)));

            var plansSection = new StackLayout
            {
                Padding = new Thickness(10, 25, 10, 20),
                Spacing = 30
            };
            plansSection.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("ShowPendingPurchaseButton", converter: inverseBoolConverter) { FallbackValue = "true" });
            plansSection.Children.Add(promoLayout);
            plansSection.Children.Add(packsLayout);

            // Pending purchase notice
            var pendingLayout = new StackLayout { Spacing = 10 };
            pendingLayout.Children.Add(new Label
            {
                Text = Translate("message_pendingpurchase_title"),
                TextColor = Color.White,
                FontSize = 22,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center
            });
            pendingLayout.Children.Add(new Label
            {
                Text = Translate("message_pendingpurchase_label"),
                TextColor = Color.White
            });
            var updateButton = new Button
            {
                Margin = new Thickness(0, 10, 0, 0),
                Text = Translate("message_pendingpurchase_action"),
                BackgroundColor = Color.White,
                TextColor = PendingColor,
                CornerRadius = 15
            };
            updateButton.SetBinding(Button.CommandProperty, "UpdateUserPremiumStateCommand");
            pendingLayout.Children.Add(updateButton);

            premiumBloc = new PancakeView
            {
                BackgroundColor = PendingColor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = new CornerRadius(20),
                Padding = new Thickness(20, 20, 20, 20),
                Margin = new Thickness(0, 0, 0, 10),
                Content = pendingLayout
            };

            var pendingSection = new StackLayout { Padding = new Thickness(10, 25, 10, 20) };
            pendingSection.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("ShowPendingPurchaseButton") { FallbackValue = "false" });
            pendingSection.Children.Add(premiumBloc);

            var rootLayout = new StackLayout();
            rootLayout.Children.Add(plansSection);
            rootLayout.Children.Add(pendingSection);

            Content = new ScrollView { Content = rootLayout };
        }

        /// <summary>
        /// Texts are resolved once when the page is built, through ProvideValue with no service
        /// provider.
        /// </summary>
        static string Translate(string key)
        {
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        static Label CreateSectionTitle(string textKey)
        {
            return new Label
            {
                Margin = new Thickness(0, 0, 0, 10),
                HorizontalOptions = LayoutOptions.Center,
                Text = Translate(textKey),
                FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)),
                FontAttributes = FontAttributes.Bold
            };
        }

        static Label CreatePackTitle(string textKey, Color color)
        {
            return new Label
            {
                Text = Translate(textKey),
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                TextColor = color
            };
        }

        /// <summary>
        /// Details go into the right-hand column in argument order, so callers list the title, then
        /// descriptions, then the action grid. The card border takes the given colour.
        /// </summary>
        static PancakeView CreatePackCard(Color borderColor, string imageSource, params View[] details)
        {
            var grid = new Grid
            {
                ColumnSpacing = 10,
                Padding = new Thickness(10)
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var imageLayout = new StackLayout();
            imageLayout.Children.Add(new Image
            {
                Source = imageSource,
                Aspect = Aspect.AspectFit,
                WidthRequest = 80,
                HeightRequest = 80,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 10, 0)
            });
            Grid.SetColumn(imageLayout, 0);
            grid.Children.Add(imageLayout);

            var detailsLayout = new StackLayout();
            foreach (var detail in details)
                detailsLayout.Children.Add(detail);
            Grid.SetColumn(detailsLayout, 1);
            grid.Children.Add(detailsLayout);

            var cardLayout = new StackLayout { Spacing = 10 };
            cardLayout.Children.Add(grid);

            return new PancakeView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                CornerRadius = new CornerRadius(20),
                Padding = new Thickness(10),
                Border = new Border { Thickness = 1, Color = borderColor },
                Content = cardLayout
            };
        }

        /// <summary>
        /// The button and the spinner are added to the same single-cell grid and overlap. The
        /// button binds its loading path through the inverse converter and the spinner binds its
        /// path directly. When both paths name the same flag, true shows the spinner and hides the
        /// button. IsRunning stays true, so visibility alone decides whether the spinner is seen.
        /// </summary>
        static Grid CreatePackActions(string priceKey, string commandPath, string buttonLoadingPath, string indicatorLoadingPath, Color buttonColor, IValueConverter inverseBoolConverter)
        {
            var actions = new Grid();

            var buyButton = new Button
            {
                Margin = new Thickness(0, 10, 0, 0),
                Text = Translate(priceKey),
                BackgroundColor = buttonColor,
                TextColor = Color.White,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                CornerRadius = 15
            };
            buyButton.SetBinding(Button.CommandProperty, commandPath);
            buyButton.SetBinding(VisualElement.IsVisibleProperty, new Binding(buttonLoadingPath, converter: inverseBoolConverter));
            actions.Children.Add(buyButton);

            var loadingIndicator = new ActivityIndicator
            {
                Margin = new Thickness(0, 10, 0, 0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                IsRunning = true,
                Color = PackColor
            };
            loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, indicatorLoadingPath);
            actions.Children.Add(loadingIndicator);

            return actions;
        }
    }
}
