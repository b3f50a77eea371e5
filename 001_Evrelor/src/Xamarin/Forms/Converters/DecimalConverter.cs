using System;
using System.Globalization;

namespace Xamarin.Forms.Converters
{
    /// <summary>
    /// A decimal as text and back; "," or "." is the decimal point, and blank text is 0. Text
    /// ending in its decimal point is left alone until the next digit.
    /// </summary>
    public class DecimalConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is decimal number ? number.ToString(CultureInfo.InvariantCulture) : "";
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
