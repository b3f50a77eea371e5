using System;
using System.Globalization;

namespace Xamarin.Forms.Converters
{
    /// <summary>
    /// A form section's chip: the selected one (IsSelected 1) in the primary colour, the others
    /// grey.
    /// </summary>
    public class SectionStatusToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int selected && selected == 1 ? Color.FromHex("#233e77") : Color.FromHex("#8a8a8a");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
