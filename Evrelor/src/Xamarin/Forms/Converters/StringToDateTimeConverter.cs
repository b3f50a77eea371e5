using System;
using System.Globalization;

namespace Xamarin.Forms.Converters
{
    public class StringToDateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws for non-string values. Null parses as a failure and yields null.
            // The day-first format written by ConvertBack is tried first; otherwise parsing uses the current culture.
            if (DateTime.TryParseExact((string) value, "dd/MM/yyyy", CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime date)
                || DateTime.TryParse((string) value, out date))
            {
                return date;
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Non-DateTime input falls back to today's date. The format yields day first, so 5
                // March 2024 becomes "05/03/2024".
                return value is DateTime ? ((DateTime) value).ToString("dd/MM/yyyy") : DateTime.Now.Date.ToString("dd/MM/yyyy");
            }
            catch
            {
                return DateTime.Now.Date.ToString("dd/MM/yyyy");
            }
        }
    }
}
