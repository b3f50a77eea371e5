namespace Xamarin.Forms.Controls
{
    /// <summary>
    /// A search bar whose bar (the field's frame and icons) takes BarTintColor.
    /// </summary>
    public class ExtendedSearchBar : SearchBar
    {
        public static readonly BindableProperty BarTintColorProperty = BindableProperty.Create(nameof(BarTintColor), typeof(Color), typeof(ExtendedSearchBar), Color.Default);

        public Color BarTintColor
        {
            get => (Color)GetValue(BarTintColorProperty);
            set => SetValue(BarTintColorProperty, value);
        }
    }
}
