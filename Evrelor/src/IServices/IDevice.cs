namespace Evrelor.IServices
{
    /// <summary>
    /// Platform service (DependencyService): the device's identifier, whether the app is in the
    /// background, and the home-screen widget and car screen that show today's interventions.
    /// </summary>
    public interface IDevice
    {
        string GetIdentifier();

        bool appIsInBackground();

        /// <summary>
        /// The widget and the Android Auto list load today's interventions again.
        /// </summary>
        void NotifyWidgetChanged();
    }
}
