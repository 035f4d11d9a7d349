/*
 * Builds the row template for a list of SimpleListElement items. Each row is a ViewCell holding a
 * three-column grid: a 30x30 image, a bold medium title, and a small value pushed to the right
 * edge. The ListView runs the template's factory for each cell it creates, so every row gets its
 * own controls whose bindings resolve against that row's item.
 */
using Garlarel.Mobile.Interfaces;
using Garlarel.Mobile.Models;
using Garlarel.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Garlarel.Mobile.Views
{
    public partial class ExamDetailsPage : BaseView, INavigable
    {
        /// <summary>
        /// Returns a template rather than a view because the ListView creates cells on demand, and
        /// each run of the lambda builds a fresh control tree.
        /// </summary>
        private static DataTemplate CreateElementTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    ColumnSpacing = 20,
                    Padding = new Thickness(0, 10, 0, 10)
                };
                // The two Auto columns size to the image and the title. The Star column takes
                // whatever width remains, which lets the value align to the far right.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var image = new Image
                {
                    Aspect = Aspect.AspectFill,
                    WidthRequest = 30,
                    HeightRequest = 30,
                    VerticalOptions = LayoutOptions.Center
                };
                // Paths come from nameof on SimpleListElement, so renaming a property breaks the
                // build instead of leaving cells blank. They resolve against the row item the
                // ListView sets as the cell's binding context.
                image.SetBinding(Image.SourceProperty, nameof(SimpleListElement.Image));
                grid.Children.Add(image);

                var titleStack = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center
                };
                // Column 0 is the default, so the image needs no SetColumn call, and the title
                // goes in column 1.
                Grid.SetColumn(titleStack, 1);
                var titleLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    FontFamily = "Bold"
                };
                titleLabel.SetBinding(Label.TextProperty, nameof(SimpleListElement.Title));
                titleStack.Children.Add(titleLabel);
                grid.Children.Add(titleStack);

                var valueStack = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End
                };
                // Because it sits in the Star column with End alignment, the value stays against
                // the right side however long the title is.
                Grid.SetColumn(valueStack, 2);
                var valueLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                };
                valueLabel.SetBinding(Label.TextProperty, nameof(SimpleListElement.Value));
                valueStack.Children.Add(valueLabel);
                grid.Children.Add(valueStack);

                return new ViewCell { View = grid };
            });
        }
    }
}
