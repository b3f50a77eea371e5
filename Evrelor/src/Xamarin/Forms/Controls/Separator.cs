/*
 * Draws a thin line: Size requests 1 unit across the chosen axis and -1 along the other, and runs
 * from the constructor for the default Horizontal and again on every Orientation change.
 */
namespace Xamarin.Forms.Controls
{
    /// <summary>
    /// A one-unit line across (Horizontal) or down (Vertical) its parent, in its BackgroundColor.
    /// </summary>
    public class Separator : BoxView
    {
        public enum SeparatorOrientation
        {
            Horizontal,
            Vertical
        }

        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(SeparatorOrientation), typeof(Separator), SeparatorOrientation.Horizontal, propertyChanged: (b, o, n) => ((Separator)b).Size());

        public SeparatorOrientation Orientation
        {
            get => (SeparatorOrientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        public Separator()
        {
            Size();
        }

        void Size()
        {
            // -1 clears a size request, so the long side takes its size from the layout; Vertical
            // gives width 1 and height -1.
            HeightRequest = Orientation == SeparatorOrientation.Horizontal ? 1 : -1;
            WidthRequest = Orientation == SeparatorOrientation.Vertical ? 1 : -1;
        }
    }
}
