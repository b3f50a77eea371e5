// Stand-in for Xamarin.Essentials Map (the served netstandard build throws): only the members Evrelor
// calls. It opens the maps link an Android phone opens (geo:lat,lon?q=lat,lon(name)) through Launcher,
// so the launcher's screen shows it as OPENED.
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Map
    {
        public static Task OpenAsync(double latitude, double longitude, MapLaunchOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }
            var point = latitude.ToString(CultureInfo.InvariantCulture) + "," + longitude.ToString(CultureInfo.InvariantCulture);
            var name = string.IsNullOrWhiteSpace(options.Name) ? "" : "(" + Uri.EscapeDataString(options.Name) + ")";
            return Launcher.OpenAsync(new Uri("geo:" + point + "?q=" + point + name));
        }
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
    }
}
