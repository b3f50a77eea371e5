using System;
using System.Globalization;

namespace Xamarin.Forms.Converters
{
    /// <summary>
    /// An intervention's priority (1 to 5) as its name, as the Android widget writes it; any other
    /// value gives an empty text.
    /// </summary>
    public class PriorityToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case 1:
                    return "Faible";
                case 2:
                    return "Normal";
                case 3:
                    return "Haut";
                case 4:
                    return "Urgent";
                case 5:
                    return "Immédiat";
                default:
                    return "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
