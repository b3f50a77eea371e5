// Stand-in for Rg.Plugins.Popup's pages (not served here): only the members Evrelor calls. A popup
// page is a ContentPage that PopupNavigation shows over the current page.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>A page shown over the app's pages while it is on <c>PopupNavigation.Instance.PopupStack</c>.</summary>
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty = BindableProperty.Create(
            nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        /// <summary>Whether a tap outside the content closes the popup.</summary>
        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }
    }
}

namespace Rg.Plugins.Popup.Animations
{
    /// <summary>The popups' XAML declares this namespace but uses none of its animations.</summary>
    static class NamespaceMarker
    {
    }
}
