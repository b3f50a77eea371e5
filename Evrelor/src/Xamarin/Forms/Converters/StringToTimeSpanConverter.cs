/*
 * Parses a string into a TimeSpan and formats it back as hours and minutes.
 */
using System;
using System.Globalization;

namespace Xamarin.Forms.Converters
{
    public class StringToTimeSpanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Non-string values make the cast throw and, like null or unparsable text, yield
                // TimeSpan.Zero.
                if (TimeSpan.TryParse((string) value, out TimeSpan time))
                {
                    return time;
                }

                return TimeSpan.Zero;
            }
            catch
            {
                return TimeSpan.Zero;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value is TimeSpan time) 
                    return time.ToString(@"hh\:mm");
                return "00:00";
            }
            catch
            {
                return "00:00";
            }
        }
    }
}
