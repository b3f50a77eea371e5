namespace Xamarin.Forms.Controls
{
    /// <summary>
    /// The entry the app's forms use (the product look-up's quantity); its platform effects come
    /// from the page.
    /// </summary>
    public class ExtendedEntry : Entry
    {
    }
}
