using System.Linq;
using Evrelor.Droid.Services;
using Evrelor.IServices;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(ConnectivityService))]
namespace Evrelor.Droid.Services
{
    /// <summary>
    /// The kind of network the phone is on, from its connection profiles.
    /// </summary>
    public class ConnectivityService : IConnectivityService
    {
        public bool IsConnectedWifi()
        {
            return Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi);
        }

        /// <summary>
        /// Wi-Fi or a wired network.
        /// </summary>
        public bool IsConnectedFast()
        {
            return Connectivity.ConnectionProfiles.Any(p => p == ConnectionProfile.WiFi || p == ConnectionProfile.Ethernet);
        }
    }
}
