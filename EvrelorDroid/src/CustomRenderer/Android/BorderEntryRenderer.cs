/*
 * Gives Android entries of the custom BorderEntry type an optional rounded, bordered background
 * and fixed side padding. When a new element is attached, curved corners replace the native
 * background with a drawable built from the element's colors and border width, and the horizontal
 * padding is set either way.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using CustomRenderer.Android;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(BorderEntry), typeof(BorderEntryRenderer))]
namespace CustomRenderer.Android
{
    public class BorderEntryRenderer : EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                BorderEntry borderEntry = (BorderEntry)this.Element;

                if (borderEntry.IsCurvedCornersEnabled)
                {
                    GradientDrawable shape = new GradientDrawable();
                    shape.SetShape(ShapeType.Rectangle);
                    shape.SetColor(borderEntry.BackgroundColor.ToAndroid());
                    shape.SetStroke(borderEntry.BorderWidth, borderEntry.BorderColor.ToAndroid());
                    // GradientDrawable takes the radius in pixels, so the corners stay 5 px at
                    // every screen density.
                    shape.SetCornerRadius(5);

                    this.Control.SetBackground(shape);
                }
                // Runs whether or not curved corners are on, and only left and right change. At
                // density 2.0, 12 dp becomes 24 px. The cast truncates fractional pixels.
                this.Control.SetPadding((int)DpToPixels(this.Context, Convert.ToSingle(12)), this.Control.PaddingTop, (int)DpToPixels(this.Context, Convert.ToSingle(12)), this.Control.PaddingBottom);
            }
        }

        /// <summary>
        /// Converts dp to pixels with the context's display metrics. At density 1.5, 12 dp gives
        /// 18.0.
        /// </summary>
        public static float DpToPixels(Context context, float valueInDp)
        {
            DisplayMetrics metrics = context.Resources.DisplayMetrics;
            return TypedValue.ApplyDimension(ComplexUnitType.Dip, valueInDp, metrics);
        }
    }
}
