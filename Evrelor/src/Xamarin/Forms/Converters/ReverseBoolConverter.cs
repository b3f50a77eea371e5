/*
 * Inverts a bool in both directions; any value that is not a bool, null included, counts as false
 * and so converts to true.
 */
using System;
using System.Globalization;

namespace Xamarin.Forms.Converters
{
    /// <summary>
    /// The opposite of a bool, both ways.
    /// </summary>
    public class ReverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool flag && flag);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Negation is its own inverse, so the back direction reuses Convert.
            return Convert(value, targetType, parameter, culture);
        }
    }
}
