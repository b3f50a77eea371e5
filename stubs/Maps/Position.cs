// Stand-in for Xamarin.Forms.Maps' Position, Distance and MapSpan (not served here): only the
// members Evrelor calls.
namespace Xamarin.Forms.Maps
{
    /// <summary>A point on the globe in degrees.</summary>
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    /// <summary>A length on the map.</summary>
    public struct Distance
    {
        public Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public double Kilometers => Meters / 1000;

        public static Distance FromKilometers(double kilometers)
        {
            return new Distance(kilometers * 1000);
        }
    }

    /// <summary>A region of the map: a centre and a radius around it.</summary>
    public sealed class MapSpan
    {
        MapSpan(Position center, Distance radius)
        {
            Center = center;
            Radius = radius;
        }

        public Position Center { get; }

        public Distance Radius { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            return new MapSpan(center, radius);
        }
    }
}
