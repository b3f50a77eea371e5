using System;
using System.Globalization;

namespace Xamarin.Forms.Converters
{
    /// <summary>
    /// A number (or a number kept as text) as text and back to a decimal; "," or "." is the
    /// decimal point, and blank text is 0. Text ending in its decimal point is left alone until
    /// the next digit.
    /// </summary>
    public class DecimalConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A number kept as text (the Cerfa quantities) is shown as it is.
            return value is string text ? text : value is IFormattable number ? number.ToString(null, CultureInfo.InvariantCulture) : "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = (value as string ?? "").Trim().Replace(",", ".");
            if (text.EndsWith("."))
            {
                return Binding.DoNothing;
            }
            decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out var number);
            return number;
        }
    }
}
