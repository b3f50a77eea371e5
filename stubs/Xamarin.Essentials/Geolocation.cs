// Stand-in for Xamarin.Essentials Geolocation and Geocoding (the served netstandard build throws): the
// device location comes from EVRELOR_LOCATION=lat,lon (unset → no location); the geocoder answers from
// geocoding.txt, a table of streets and towns with their coordinates (the demo data's addresses, a few
// more streets, and town centres) embedded in this assembly; only called members.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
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
        static List<Place> places;

        /// <summary>
        /// The table's places the address names, best first: a known street of the address's postal
        /// code or town, then the town's centre; none for an address the table does not know.
        /// Without Internet access the lookup fails like the platform's.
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
            var words = " " + Words(address) + " ";
            var found = Places()
                .Select(p => new { Place = p, Score = Score(p, words) })
                .Where(m => m.Score > 0)
                .OrderByDescending(m => m.Score)
                .Select(m => new Location(m.Place.Latitude, m.Place.Longitude))
                .ToList();
            return Task.FromResult<IEnumerable<Location>>(found);
        }

        /// <summary>
        /// 0 when the place is not in the address: its town or postal code must be there, and its
        /// street too for a street; a street counts more than a town.
        /// </summary>
        static int Score(Place place, string words)
        {
            var postal = place.PostalCode.Length > 0 && words.Contains(" " + place.PostalCode + " ");
            var town = words.Contains(" " + place.Town + " ");
            if (!postal && !town)
            {
                return 0;
            }
            if (place.Street.Length == 0)
            {
                return 1;
            }
            return words.Contains(" " + place.Street + " ") ? 2 + (postal ? 1 : 0) + (town ? 1 : 0) : 0;
        }

        static List<Place> Places()
        {
            if (places != null)
            {
                return places;
            }
            var list = new List<Place>();
            using (var stream = typeof(Geocoding).Assembly.GetManifestResourceStream("Xamarin.Essentials.geocoding.txt"))
            using (var reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var cells = line.Split('|').Select(c => c.Trim()).ToArray();
                    if (line.TrimStart().StartsWith("#") || cells.Length != 5)
                    {
                        continue;
                    }
                    list.Add(new Place
                    {
                        Street = Words(cells[0]),
                        PostalCode = Words(cells[1]),
                        Town = Words(cells[2]),
                        Latitude = double.Parse(cells[3], CultureInfo.InvariantCulture),
                        Longitude = double.Parse(cells[4], CultureInfo.InvariantCulture),
                    });
                }
            }
            return places = list;
        }

        /// <summary>
        /// Lower case without accents, words split by single spaces ("Saône," → "saone").
        /// </summary>
        static string Words(string text)
        {
            var builder = new StringBuilder();
            foreach (var c in text.Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.NonSpacingMark)
                {
                    continue;
                }
                builder.Append(char.IsLetterOrDigit(c) ? char.ToLowerInvariant(c) : ' ');
            }
            return string.Join(" ", builder.ToString().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
        }

        sealed class Place
        {
            public string Street;
            public string PostalCode;
            public string Town;
            public double Latitude;
            public double Longitude;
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
