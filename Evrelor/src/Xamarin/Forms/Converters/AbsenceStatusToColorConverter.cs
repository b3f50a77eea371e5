using System;
using System.Globalization;

namespace Xamarin.Forms.Converters
{
    /// <summary>
    /// An absence's status (StatusAbsence) as its colour: 0 new gray, 1 in progress orange,
    /// 2 accepted green, 3 declined red.
    /// </summary>
    public class AbsenceStatusToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value is int status ? status : 0)
            {
                case 1:
                    return Color.FromHex("#f0ad4e");
                case 2:
                    return Color.FromHex("#5cb85c");
                case 3:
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
