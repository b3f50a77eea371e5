namespace Xamarin.Forms.Controls
{
    /// <summary>
    /// A web view that also keeps the address it shows as text (the media page's online file).
    /// </summary>
    public class CustomWebView : WebView
    {
        public static readonly BindableProperty UriProperty = BindableProperty.Create(nameof(Uri), typeof(string), typeof(CustomWebView), null);

        public string Uri
        {
            get => (string)GetValue(UriProperty);
            set => SetValue(UriProperty, value);
        }
    }
}
