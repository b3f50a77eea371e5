using System;
using System.Globalization;

namespace Xamarin.Forms.Converters
{
    /// <summary>
    /// A text without its surrounding blanks; null or blank text is empty.
    /// </summary>
    public class EmptyTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as string)?.Trim() ?? "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
