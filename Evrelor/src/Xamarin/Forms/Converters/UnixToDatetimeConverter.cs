/*
 * Converts a Unix timestamp into a local DateTime, and a DateTime back into a timestamp, through
 * the DateTimeExtension helpers. Any failure or non-DateTime input yields null.
 */
using System;
using System.Globalization;
using Xamarin.Forms.Extensions;

namespace Xamarin.Forms.Converters
{
    public class UnixToDateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                DateTime dateTime;

                if (DateTimeExtension.TryParseToDateTime(System.Convert.ToDouble(value), out dateTime, true))
                {
                    // A DateTime rebuilt from ticks has Kind Unspecified, which ToLocalTime treats
                    // as UTC. The value is therefore shifted to local time whatever Kind the
                    // helper returned.
                    var date = new DateTime(dateTime.Ticks);
                    return date.ToLocalTime();
                }
                return null;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value is DateTime time)
                {
                    return time.ToUnixTimestamp();
                }

                return null;
            }
            catch (Exception e)
            {
                return null;
            }
        }
    }
}
