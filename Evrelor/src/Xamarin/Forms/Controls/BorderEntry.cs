/*
 * Declares four bindable properties that a platform renderer reads to draw the border. The
 * properties hold values only and react to nothing here. By default the border is gray and 1 wide,
 * with a radius of 0.
 */
namespace Xamarin.Forms.Controls
{
    /// <summary>
    /// An entry drawn with a border: its colour and width, and rounded corners when
    /// IsCurvedCornersEnabled (the Android BorderEntryRenderer draws them).
    /// </summary>
    public class BorderEntry : Entry
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(BorderEntry), Color.Gray);
        /// <summary>
        /// BorderWidth is an int, unlike CornerRadius, which is a double.
        /// </summary>
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(int), typeof(BorderEntry), 1);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(BorderEntry), 0d);
        /// <summary>
        /// Curved corners default to on, but with the default radius of 0 nothing is rounded until
        /// CornerRadius is set.
        /// </summary>
        public static readonly BindableProperty IsCurvedCornersEnabledProperty = BindableProperty.Create(nameof(IsCurvedCornersEnabled), typeof(bool), typeof(BorderEntry), true);

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public int BorderWidth
        {
            get => (int)GetValue(BorderWidthProperty);
            set => SetValue(BorderWidthProperty, value);
        }

        public double CornerRadius
        {
            get => (double)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public bool IsCurvedCornersEnabled
        {
            get => (bool)GetValue(IsCurvedCornersEnabledProperty);
            set => SetValue(IsCurvedCornersEnabledProperty, value);
        }
    }
}
