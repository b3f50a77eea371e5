using Xamarin.Forms;

namespace Evrelor.Controls
{
    /// <summary>
    /// An image drawn in one colour, e.g. the logo in white on the menu's header; the platform
    /// renderer tints it with Foreground.
    /// </summary>
    public class IconView : Image
    {
        public static readonly BindableProperty ForegroundProperty =
            BindableProperty.Create(nameof(Foreground), typeof(Color), typeof(IconView), Color.Default);

        public Color Foreground
        {
            get => (Color)GetValue(ForegroundProperty);
            set => SetValue(ForegroundProperty, value);
        }
    }
}
