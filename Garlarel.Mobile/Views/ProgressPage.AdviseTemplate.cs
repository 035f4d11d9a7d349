/*
 * Builds the row template for the progress page's advice list. Each row is a ViewCell around a
 * two-column grid: a fixed 80-unit column with a centred 40x40 cropped picture, and a star column
 * that stacks a bold title over a subtitle. Every visual is bound by property name to
 * ProgressAdvise, so list items need Image, Title and Subtitle properties.
 */
using Garlarel.Mobile.Interfaces;
using Garlarel.Mobile.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Garlarel.Mobile.Views
{
    public partial class ProgressPage : BaseView, INavigable
    {
        private static DataTemplate CreateAdviseTemplate()
        {
            // The factory runs for each cell the list creates, so every row gets its own controls
            // instead of sharing one instance.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    ColumnSpacing = 10,
                    Padding = new Thickness(0, 10, 10, 10)
                };
                // The 80-unit image column is twice the 40-unit picture, and the grid's zero left
                // padding leaves the picture centred in that slot.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var image = new Image
                {
                    Aspect = Aspect.AspectFill,
                    WidthRequest = 40,
                    HeightRequest = 40,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                image.SetBinding(Image.SourceProperty, nameof(ProgressAdvise.Image));
                grid.Children.Add(image);

                var texts = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center
                };
                // Only the text stack is moved to column 1; the image keeps the default column 0.
                Grid.SetColumn(texts, 1);

                var title = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    FontAttributes = FontAttributes.Bold
                };
                title.SetBinding(Label.TextProperty, nameof(ProgressAdvise.Title));
                texts.Children.Add(title);

                var subtitle = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label))
                };
                subtitle.SetBinding(Label.TextProperty, nameof(ProgressAdvise.Subtitle));
                texts.Children.Add(subtitle);

                grid.Children.Add(texts);

                // The list's uneven-row setting lets each cell take the height of its title and
                // subtitle.
                return new ViewCell { View = grid };
            });
        }
    }
}
