// Stand-in for Syncfusion.SfImageEditor.XForms (not served here): the image editor the media page's
// Modify opens, with only the members its page calls. It shows the picture of Source (a file), takes
// strokes of the finger (the screen's `sign`, through Draw) and Save gives the picture with the
// strokes drawn on it in red, as a PNG of the picture's size. The picture (PNG, JPEG, …) is read
// through StbImageSharp and written through StbImageWriteSharp; with no picture it starts from a
// white canvas of the view's size.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StbImageSharp;
using Xamarin.Forms;

namespace Syncfusion.SfImageEditor.XForms
{
    /// <summary>
    /// Shows a picture and draws over it.
    /// </summary>
    public class SfImageEditor : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(SfImageEditor), null);

        readonly List<Point[]> strokes = new List<Point[]>();

        /// <summary>
        /// The picture to edit (a file).
        /// </summary>
        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        /// <summary>
        /// The strokes drawn, each the points the finger went through, in the view's units.
        /// </summary>
        public IEnumerable<IEnumerable<Point>> Strokes => strokes;

        /// <summary>
        /// A stroke of the finger through the points (the screen's sign command).
        /// </summary>
        public void Draw(IEnumerable<Point> points)
        {
            strokes.Add(points.ToArray());
        }

        /// <summary>
        /// The picture with the strokes, as a PNG. The picture fills the view's requested size
        /// (keeping its proportions), so a point of a stroke is at point / scale in the picture,
        /// and the pen, 3 units wide, covers about 3 / scale of its pixels.
        /// </summary>
        public Stream Save()
        {
            var file = (Source as FileImageSource)?.File;
            var picture = file != null && File.Exists(file) ? ImageResult.FromMemory(File.ReadAllBytes(file), ColorComponents.RedGreenBlueAlpha) : null;
            var width = picture?.Width ?? Math.Max(1, (int)WidthRequest);
            var height = picture?.Height ?? Math.Max(1, (int)HeightRequest);
            var pixels = picture?.Data ?? Enumerable.Repeat((byte)255, width * height * 4).ToArray();
            var scale = Math.Min(WidthRequest > 0 ? WidthRequest / width : 1, HeightRequest > 0 ? HeightRequest / height : 1);
            var pen = (int)(1.5 / scale);
            foreach (var stroke in strokes)
            {
                for (var i = 0; i < stroke.Length; i++)
                {
                    var from = stroke[Math.Max(0, i - 1)];
                    var to = stroke[i];
                    var steps = (int)Math.Max(1, Math.Max(Math.Abs(to.X - from.X), Math.Abs(to.Y - from.Y)) / scale);
                    for (var step = 0; step <= steps; step++)
                    {
                        var x = (int)((from.X + (to.X - from.X) * step / steps) / scale);
                        var y = (int)((from.Y + (to.Y - from.Y) * step / steps) / scale);
                        for (var py = Math.Max(0, y - pen); py <= Math.Min(height - 1, y + pen); py++)
                        {
                            for (var px = Math.Max(0, x - pen); px <= Math.Min(width - 1, x + pen); px++)
                            {
                                var at = (py * width + px) * 4;
                                pixels[at] = 255;
                                pixels[at + 1] = 0;
                                pixels[at + 2] = 0;
                                pixels[at + 3] = 255;
                            }
                        }
                    }
                }
            }
            var png = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, png);
            png.Position = 0;
            return png;
        }
    }
}
