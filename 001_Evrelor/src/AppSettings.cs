using Xamarin.Essentials;

namespace Evrelor
{
    /// <summary>
    /// The app's behaviour settings: the chosen language.
    /// </summary>
    public static class AppSettings
    {
        /// <summary>
        /// "en_US" or "fr_FR", as the Guide stores it; French until a language is chosen.
        /// </summary>
        public static string AppLanguage => Preferences.Get("AppLanguage", "fr_FR");
    }
}
