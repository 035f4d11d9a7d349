/*
 * Converter that negates a boolean binding value. It throws for anything that is not a bool,
 * including null, and ConvertBack returns null, so only one-way use works.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

namespace Garlarel.Mobile.Converters
{
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is bool))
                throw new InvalidOperationException("The target must be a boolean");

            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
