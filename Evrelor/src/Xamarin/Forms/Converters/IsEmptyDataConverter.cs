using System;
using System.Collections;
using System.Globalization;

namespace Xamarin.Forms.Converters
{
    /// <summary>
    /// True when the value holds nothing: null, a blank text or an empty list (the opposite of
    /// HasDataConverter).
    /// </summary>
    public class IsEmptyDataConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case null:
                    return true;
                case string text:
                    return string.IsNullOrWhiteSpace(text);
                case ICollection list:
                    return list.Count == 0;
                default:
                    return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
