using System.Linq;
using Evrelor.Droid.Services;
using Evrelor.IServices;
using Xamarin.Forms;

[assembly: Dependency(typeof(PopupService))]
namespace Evrelor.Droid.Services
{
    /// <summary>
    /// Shows a view over the current screen (the sync progress) until HideContent, as a modal page
    /// on the navigation it was shown on.
    /// </summary>
    public class PopupService : IPopupService
    {
        ContentPage overlay;
        INavigation navigation;

        public void ShowContent(View content, bool isModal = false)
        {
            HideContent();
            overlay = new ContentPage { Content = content, BackgroundColor = Color.FromRgba(0, 0, 0, 0.5) };
            navigation = Application.Current.MainPage.Navigation;
            navigation.PushModalAsync(overlay, false);
        }

        public void HideContent()
        {
            if (overlay == null)
            {
                return;
            }
            if (navigation.ModalStack.LastOrDefault() == overlay)
            {
                navigation.PopModalAsync(false);
            }
            overlay = null;
            navigation = null;
        }
    }
}
