using System;
using System.Globalization;

namespace Xamarin.Forms.Converters
{
    /// <summary>
    /// A flag stored as a number: 1 maps to true, every other number to false (the inverse of
    /// IntToBoolZeroConverter). A value that cannot be converted gives false.
    /// </summary>
    public class IntToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return System.Convert.ToInt32(value) == 1;
            }
            catch
            {
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool flag && flag ? 1 : 0;
        }
    }
}
