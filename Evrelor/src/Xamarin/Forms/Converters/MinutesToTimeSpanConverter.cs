/*
 * Converts a minute count to a TimeSpan, and back to total minutes as a double.
 */
using System;
using System.Globalization;

namespace Xamarin.Forms.Converters
{
    public class MinutesToTimeSpanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Fractions are kept, so 90.5 gives 01:30:30. Null and unconvertible values give
                // TimeSpan.Zero.
                return TimeSpan.FromMinutes(System.Convert.ToDouble(value));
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
                    return time.TotalMinutes;
                // Non-TimeSpan input returns the int 0.
                return 0;
            }
            catch
            {
                return 0;
            }
        }
    }
}
