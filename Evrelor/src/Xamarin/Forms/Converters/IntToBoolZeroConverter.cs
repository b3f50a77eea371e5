/*
 * Inverts an integer flag around 1. Convert gives false only for 1 and true for every other
 * number, including null read as 0. ConvertBack maps false to 1 and true to 0.
 */
using System;
using System.Globalization;

namespace Xamarin.Forms.Converters
{
    public class IntToBoolZeroConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return System.Convert.ToInt32(value) == 1 ? false : true;
            }
            catch
            {
                // Unconvertible input gives false.
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return ((bool) value) == false ? 1 : 0;
            }
            catch
            {
                return 1;
            }
        }
    }
}
