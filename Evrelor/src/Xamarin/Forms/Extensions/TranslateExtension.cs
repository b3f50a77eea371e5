using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Xamarin.Forms.Extensions
{
    /// <summary>
    /// Looks up user-facing text by key in the app's resources (base name
    /// Evrelor.AppResources.Localization.Resources) for <see cref="CurrentCultureInfo"/>. A key
    /// missing there shows as itself.
    /// </summary>
    [ContentProperty("Key")]
    public class TranslateExtension : BindableObject, IMarkupExtension
    {
        const string ResourceId = "Evrelor.AppResources.Localization.Resources";

        static readonly Lazy<ResourceManager> resourceManager = new Lazy<ResourceManager>(
            () => new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly));

        public static readonly BindableProperty KeyProperty =
            BindableProperty.Create(nameof(Key), typeof(string), typeof(TranslateExtension), null);

        public string Key
        {
            get => (string)GetValue(KeyProperty);
            set => SetValue(KeyProperty, value);
        }

        /// <summary>
        /// The culture every lookup uses; the app sets it from the "AppLanguage" preference.
        /// </summary>
        public static CultureInfo CurrentCultureInfo { get; set; } = new CultureInfo("fr-FR");

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return GetValue(Key);
        }

        public static string GetValue(string key, CultureInfo ci = null)
        {
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }
            string value = null;
            try
            {
                value = resourceManager.Value.GetString(key, ci ?? CurrentCultureInfo);
            }
            catch (MissingManifestResourceException)
            {
            }
            return value ?? key;
        }

        public static object GetValueFromKey(string key)
        {
            return GetValue(key);
        }
    }
}
