/*
 * Maps status IDs 1 to 6 to localized display names looked up through TranslateExtension.
 * ConvertBack maps those names to IDs by comparing against the same lookups.
 */
using System;
using System.Globalization;
using Xamarin.Forms.Extensions;

namespace Xamarin.Forms.Converters
{
    public class StatusToName : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only boxed int values match. A long, a string, null or any ID outside 1 to 6 gives
            // an empty string.
            if (value is int status_ID)
            {
                switch (status_ID)
                {
                    case 1:
                        return TranslateExtension.GetValue("title_status_New", null);
                    case 2:
                        return TranslateExtension.GetValue("title_status_InProgress", null);
                    case 3:
                        return TranslateExtension.GetValue("title_status_Resolved", null);
                    case 4:
                        return TranslateExtension.GetValue("title_status_AwaitingResponse", null);
                    case 5:
                        return TranslateExtension.GetValue("title_status_Closed", null);
                    case 6:
                        return TranslateExtension.GetValue("title_status_Rejected", null);
                }
            }

            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The six names are fetched on every call, so the reverse mapping follows whatever
            // strings the lookup returns at that moment.
            var stringNew = TranslateExtension.GetValue("title_status_New", null);
            var stringInProgress = TranslateExtension.GetValue("title_status_InProgress", null);
            var stringResolved = TranslateExtension.GetValue("title_status_Resolved", null);
            var stringAwaitingResponse = TranslateExtension.GetValue("title_status_AwaitingResponse", null);
            var stringClosed = TranslateExtension.GetValue("title_status_Closed", null);
            var stringRejected = TranslateExtension.GetValue("title_status_Rejected", null);

            // Value must not be null here, since Equals is called on it. String comparison is
            // exact and case-sensitive. If two lookups return the same text, the lower ID wins
            // because the checks run in order.
            if (value.Equals(stringNew))
                return 1;

            if (value.Equals(stringInProgress))
                return 2;

            if (value.Equals(stringResolved))
                return 3;

            if (value.Equals(stringAwaitingResponse))
                return 4;

            if (value.Equals(stringClosed))
                return 5;

            if (value.Equals(stringRejected))
                return 6;


            // Unrecognised text comes back as 0, an ID that Convert does not map.
            return 0;
        }
    }
}
