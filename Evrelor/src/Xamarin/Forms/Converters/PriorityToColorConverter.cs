using System;
using System.Globalization;

namespace Xamarin.Forms.Converters
{
    /// <summary>
    /// An intervention's priority (1 low … 5 immediate) as its colour, as the home-screen widget
    /// shows it; LightGray, as for Normal, for any other value.
    /// </summary>
    public class PriorityToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value is int priority ? priority : 0)
            {
                case 1:
                    return Color.FromHex("#5cb85c");
                case 2:
                    return Color.LightGray;
                case 3:
                    return Color.FromHex("#337ab7");
                case 4:
                    return Color.FromHex("#f0ad4e");
                case 5:
                    return Color.FromHex("#d9534f");
                default:
                    return Color.LightGray;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
