/*
 * List view with no separators and a transparent background that runs a bound command for each
 * tapped item instead of leaving the item selected. Setting ItemTappedCommand hooks the static tap
 * handler onto the list. Each tap then reads the current command back from the bindable property
 * and executes it with the tapped item.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Garlarel.Mobile.Controls
{
    public class ExtendedListView : Xamarin.Forms.ListView
    {
        public static readonly BindableProperty ItemTappedCommandProperty =
                BindableProperty.Create(
                    "ItemTappedCommand",
                    typeof(ICommand),
                    typeof(ExtendedListView),
                    null,
                    BindingMode.OneWay,
                    propertyChanged: ItemTappedCommandPropertyChanged);

        public ExtendedListView()
            : base()
        {
            this.SeparatorVisibility = SeparatorVisibility.None;
            this.BackgroundColor = Color.Transparent;
        }

        public ExtendedListView(ListViewCachingStrategy cachingStrategy)
            : base(cachingStrategy)
        {
            this.SeparatorVisibility = SeparatorVisibility.None;
            this.BackgroundColor = Color.Transparent;
        }

        private static void ItemTappedCommandPropertyChanged(
          BindableObject bindable, object oldValue, object newValue)
        {
            // Removing before adding keeps a single subscription however often the command
            // changes. Clearing the command leaves the handler attached, and it then finds no
            // command and does nothing. Bindables that are not ListViews, set through
            // SetItemTappedCommand, get no handler.
            if (bindable is ListView view)
            {
                view.ItemTapped -= ListViewOnItemTapped;
                view.ItemTapped += ListViewOnItemTapped;
            }
        }

        private static void ListViewOnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (sender is ListView listView && listView.IsEnabled && !listView.IsRefreshing)
            {
                // Clearing the selection keeps no row highlighted after the tap; disabled or
                // refreshing lists skip all of this.
                listView.SelectedItem = null;
                var command = GetItemTappedCommand(listView);
                if (command != null && command.CanExecute(e.Item))
                {
                    command.Execute(e.Item);
                }
            }
        }

        public static ICommand GetItemTappedCommand(BindableObject bindableObject)
        {
            return (ICommand)bindableObject.GetValue(ItemTappedCommandProperty);
        }

        public static void SetItemTappedCommand(BindableObject bindableObject, object value)
        {
            bindableObject.SetValue(ItemTappedCommandProperty, value);
        }

        public ICommand ItemTappedCommand
        {
            get { return (ICommand)GetValue(ItemTappedCommandProperty); }
            set { SetValue(ItemTappedCommandProperty, value); }
        }
    }
}
