using System;
using System.Globalization;

namespace Xamarin.Forms.Converters
{
    /// <summary>
    /// A quote's or invoice's status (StatusNumber) as its colour: 1 draft gray, 2 sent or unpaid
    /// orange, 3 accepted or paid green, 4 declined red; an expense's (StatusNumber, key
    /// ExpenseStatusToColor) the same way: in progress, accepted, paid, rejected.
    /// </summary>
    public class StatusToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value is int status ? status : 0)
            {
                case 2:
                    return Color.FromHex("#f0ad4e");
                case 3:
                    return Color.FromHex("#5cb85c");
                case 4:
                    return Color.FromHex("#d9534f");
                default:
                    return Color.Gray;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
