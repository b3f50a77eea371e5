// Stand-in for FFImageLoading.Forms (not served here): only the members Evrelor calls.
// CachedImage is a Xamarin.Forms Image; decoding at the view's size changes nothing on the text screen.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    /// <summary>
    /// An image view that caches what it loads (Source and Aspect are the Image's own).
    /// </summary>
    public class CachedImage : Image
    {
        public static readonly BindableProperty DownsampleToViewSizeProperty = BindableProperty.Create(nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), false);

        /// <summary>
        /// Decode the image at the size the view is given rather than at full size.
        /// </summary>
        public bool DownsampleToViewSize
        {
            get => (bool)GetValue(DownsampleToViewSizeProperty);
            set => SetValue(DownsampleToViewSizeProperty, value);
        }
    }
}
