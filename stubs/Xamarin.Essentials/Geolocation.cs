// Stand-in for Xamarin.Essentials Geolocation and Geocoding (the served netstandard build throws): the
// device location comes from EVRELOR_LOCATION=lat,lon (unset → no location); only called members.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            Timestamp = DateTimeOffset.UtcNow;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double? Altitude { get; set; }

        public DateTimeOffset Timestamp { get; set; }

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "Latitude: {0}, Longitude: {1}, Altitude: {2}", Latitude, Longitude, Altitude);

        /// <summary>
        /// The launcher's device location, or null when EVRELOR_LOCATION is unset or unreadable.
        /// </summary>
        internal static Location FromDevice()
        {
            var text = Environment.GetEnvironmentVariable("EVRELOR_LOCATION");
            var parts = text?.Split(',');
            if (parts == null || parts.Length != 2
                || !double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
                || !double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude))
            {
                return null;
            }
            return new Location(latitude, longitude);
        }
    }

    public static class Geolocation
    {
        /// <summary>
        /// The last fix the device knows, or null without one.
        /// </summary>
        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(Location.FromDevice());
    }

    public static class Geocoding
    {
        /// <summary>
        /// No geocoder runs here: a non-blank address resolves to the device's own location (none
        /// when it has no location); without Internet access the lookup fails like the platform's.
        /// </summary>
        public static Task<IEnumerable<Location>> GetLocationsAsync(string address)
        {
            if (address == null)
            {
                throw new ArgumentNullException(nameof(address));
            }
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                throw new IOException("The geocoding service needs Internet access.");
            }
            var results = new List<Location>();
            var location = Location.FromDevice();
            if (location != null && address.Trim().Length > 0)
            {
                results.Add(location);
            }
            return Task.FromResult<IEnumerable<Location>>(results);
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message = null) : base(message)
        {
        }
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException(string message = null) : base(message)
        {
        }
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message)
        {
        }
    }
}
