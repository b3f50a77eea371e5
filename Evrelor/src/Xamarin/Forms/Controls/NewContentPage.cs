namespace Xamarin.Forms
{
    /// <summary>
    /// The content page AbsencesPage is built on; it adds nothing to ContentPage.
    /// </summary>
    public class NewContentPage : ContentPage
    {
    }
}
