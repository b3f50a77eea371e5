using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.Helpers
{
    public static class ConnectivityHelper
    {
        /// <summary>
        /// True with Internet access; otherwise false, after telling the user when showAlert is set.
        /// </summary>
        public static bool IsNetworkAvailable(bool showAlert)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                return true;
            }
            if (showAlert)
            {
                Application.Current?.MainPage?.DisplayAlert(TranslateExtension.GetValue("alert_title_error"),
                    TranslateExtension.GetValue("alert_message_bad_connection"), TranslateExtension.GetValue("alert_message_ok"));
            }
            return false;
        }
    }
}
