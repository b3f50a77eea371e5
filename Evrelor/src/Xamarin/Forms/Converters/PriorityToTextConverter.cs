using System;
using System.Globalization;

namespace Xamarin.Forms.Converters
{
    /// <summary>
    /// An intervention's priority (1 low … 5 immediate) as its name, as the home-screen widget
    /// shows it; empty for any other value.
    /// </summary>
    public class PriorityToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value is int priority ? priority : 0)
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
