// Stand-in for Android.Graphics.Color and Android.Graphics.Drawables (the shape a renderer draws behind
// a view), and the Android.Text namespace the widget's code names: only the members Evrelor calls.
using System;
using System.Globalization;

namespace Android.Graphics
{
    /// <summary>An ARGB colour.</summary>
    public struct Color
    {
        public Color(int argb)
        {
            ToArgb = argb;
        }

        public Color(byte r, byte g, byte b, byte a)
        {
            ToArgb = (a << 24) | (r << 16) | (g << 8) | b;
        }

        public int ToArgb { get; }

        public byte A => (byte)(ToArgb >> 24);
        public byte R => (byte)(ToArgb >> 16);
        public byte G => (byte)(ToArgb >> 8);
        public byte B => (byte)ToArgb;

        public static Color LightGray => new Color(unchecked((int)0xFFD3D3D3));

        /// <summary>#RRGGBB or #AARRGGBB, as Color.parseColor reads them.</summary>
        public static Color ParseColor(string colorString)
        {
            var hex = colorString?.Trim() ?? "";
            if (hex.StartsWith("#", StringComparison.Ordinal) && (hex.Length == 7 || hex.Length == 9)
                && uint.TryParse(hex.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value))
            {
                return new Color(unchecked((int)(hex.Length == 7 ? value | 0xFF000000 : value)));
            }
            throw new ArgumentException("Unknown color");
        }

        public override string ToString() => "#" + ToArgb.ToString("X8");
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
    }

    public enum ShapeType
    {
        Rectangle = 0,
        Oval = 1,
        Line = 2,
        Ring = 3,
    }

    /// <summary>A shape with a fill colour, a stroke and rounded corners.</summary>
    public class GradientDrawable : Drawable
    {
        public ShapeType Shape { get; private set; }
        public Color? FillColor { get; private set; }
        public int StrokeWidth { get; private set; }
        public Color? StrokeColor { get; private set; }
        public float CornerRadius { get; private set; }

        public void SetShape(ShapeType shape) => Shape = shape;

        public void SetColor(Color argb) => FillColor = argb;

        public void SetStroke(int width, Color color)
        {
            StrokeWidth = width;
            StrokeColor = color;
        }

        public void SetCornerRadius(float radius) => CornerRadius = radius;
    }
}

namespace Android.Text
{
    // Namespace named by ListProvider's usings; nothing in it is called.
    internal static class NamespaceAnchor
    {
    }
}
