using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.Helpers
{
    /// <summary>
    /// The device's position: permission, the current position, and a periodic record of it in
    /// Settings (LogLat, LogLong, LastLogTime).
    /// </summary>
    public static class LocationHelper
    {
        static bool listening;

        /// <summary>
        /// Asks for the location permission when needed; a refusal is told to the user when
        /// showAlert is set.
        /// </summary>
        public static async Task<bool> CheckLocationPermission(bool showAlert = false)
        {
            var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
            if (status != PermissionStatus.Granted)
            {
                status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
            }
            if (status != PermissionStatus.Granted && showAlert)
            {
                await Application.Current.MainPage.DisplayAlert(TranslateExtension.GetValue("alert_title_error"),
                    TranslateExtension.GetValue("alert_message_permission_denied"), TranslateExtension.GetValue("alert_message_ok"));
            }
            return status == PermissionStatus.Granted;
        }

        /// <summary>
        /// True when the device can give a position.
        /// </summary>
        public static bool IsGeolocationAvailable(bool showAlert)
        {
            var available = Geolocation.GetLastKnownLocationAsync().Result != null;
            if (!available && showAlert)
            {
                Application.Current.MainPage.DisplayAlert(TranslateExtension.GetValue("alert_title_error"),
                    TranslateExtension.GetValue("alert_message_permission"), TranslateExtension.GetValue("alert_message_ok"));
            }
            return available;
        }

        public static Task<Location> GetCurrentPosition()
        {
            return Geolocation.GetLastKnownLocationAsync();
        }

        /// <summary>
        /// Records the position now and then every interval, once per app run.
        /// </summary>
        public static async Task StartListening(TimeSpan interval, int minimumDistance)
        {
            if (listening)
            {
                return;
            }
            listening = true;
            await SavePosition();
            Device.StartTimer(interval, () =>
            {
                SavePosition();
                return listening;
            });
        }

        static async Task SavePosition()
        {
            var location = await GetCurrentPosition();
            if (location != null)
            {
                Settings.LogLat = location.Latitude;
                Settings.LogLong = location.Longitude;
                Settings.LastLogTime = (long)DateTime.Now.ToUnixTimestamp();
            }
        }
    }
}
