/*
 * Reports whether the bound value is, by reference, the binding context of the ViewCell passed as
 * the parameter or of that cell's view. Null values and non-cell parameters give false.
 */
using System;
using System.Globalization;

namespace Xamarin.Forms.Converters
{
    public class IsSelectedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null &&
                parameter is ViewCell cell && (value == cell.BindingContext || value == cell.View?.BindingContext))
            {
                return true;
            }

            return false;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
