using Xamarin.Forms;

namespace Evrelor.IServices
{
    /// <summary>
    /// Platform service (DependencyService): shows a view over the current page.
    /// </summary>
    public interface IPopupService
    {
        void ShowContent(View content, bool isModal = false);

        void HideContent();
    }
}
