/*
 * Extracts the appointment from a Syncfusion schedule CellTappedEventArgs. Any other value,
 * including null, gives null, and ConvertBack always returns null.
 */
using System;
using System.Globalization;
using Syncfusion.SfSchedule.XForms;

namespace Xamarin.Forms.Converters
{
    public class InlineItemTappedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is CellTappedEventArgs eventArgs))
            {
                return null;
            }

            return eventArgs.Appointment;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
