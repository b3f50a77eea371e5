using System;
using System.Collections;
using System.Globalization;

namespace Xamarin.Forms.Converters
{
    /// <summary>
    /// True when the value holds something: not null, not a blank text, not an empty list.
    /// </summary>
    public class HasDataConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case null:
                    return false;
                case string text:
                    return !string.IsNullOrWhiteSpace(text);
                case ICollection list:
                    return list.Count > 0;
                default:
                    return true;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
