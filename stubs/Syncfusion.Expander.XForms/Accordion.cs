// Stand-in for Syncfusion.Expander.XForms: an accordion whose items show their content when their header is tapped.
using Xamarin.Forms;

namespace Syncfusion.XForms.Accordion
{
    /// <summary>
    /// Empty body: items are plain stacked children, and expanding shows the content at once with
    /// no animation, unlike the library's animated accordion.
    /// </summary>
    public class SfAccordion : StackLayout
    {
    }

    public class AccordionItem : StackLayout
    {
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(View), typeof(AccordionItem),
            propertyChanged: (b, o, n) => ((AccordionItem)b).Update());
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(AccordionItem),
            propertyChanged: (b, o, n) => ((AccordionItem)b).Update());
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(AccordionItem), false,
            propertyChanged: (b, o, n) => ((AccordionItem)b).Update());

        readonly TapGestureRecognizer headerTap = new TapGestureRecognizer();

        public AccordionItem()
        {
            Spacing = 0;
            headerTap.Tapped += (s, e) => IsExpanded = !IsExpanded;
        }

        public View Header { get => (View)GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public bool IsExpanded { get => (bool)GetValue(IsExpandedProperty); set => SetValue(IsExpandedProperty, value); }

        void Update()
        {
            Children.Clear();
            if (Header != null)
            {
                if (!Header.GestureRecognizers.Contains(headerTap))
                    Header.GestureRecognizers.Add(headerTap);
                Children.Add(Header);
            }
            if (Content != null)
            {
                Content.IsVisible = IsExpanded;
                Children.Add(Content);
            }
        }
    }
}
