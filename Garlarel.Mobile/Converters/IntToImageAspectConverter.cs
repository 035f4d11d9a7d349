/*
 * Value converter that turns an integer code into an image Aspect for one-way bindings: 0 gives
 * AspectFit, 1 AspectFill and 2 Fill.
 */
using System;

using Xamarin.Forms;

namespace Garlarel.Mobile.Converters
{
    public class IntToImageAspectConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var aspect = Aspect.AspectFit;
            // Null and any other integer, such as 3, fall back to AspectFit. A non-null value that
            // is not a boxed int makes the unboxing cast throw InvalidCastException.
            if (value != null)
            {
                switch ((int)value)
                {
                    case 0:
                        aspect = Aspect.AspectFit;
                        break;

                    case 1:
                        aspect = Aspect.AspectFill;
                        break;

                    case 2:
                        aspect = Aspect.Fill;
                        break;
                }
            }

            return aspect;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
