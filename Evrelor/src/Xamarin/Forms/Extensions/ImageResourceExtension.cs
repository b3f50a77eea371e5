/*
 * XAML markup extension that loads an embedded image from the assembly holding this class, named
 * by the fixed prefix plus Key; Key "logo.png" loads Evrelor.Resources.Images.logo.png.
 */
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Xamarin.Forms.Extensions
{
    /// <summary>
    /// Gives the image embedded in the app under Evrelor.Resources.Images.&lt;key&gt;.
    /// </summary>
    [ContentProperty("Key")]
    public class ImageResourceExtension : BindableObject, IMarkupExtension
    {
        public static readonly BindableProperty KeyProperty =
            BindableProperty.Create(nameof(Key), typeof(string), typeof(ImageResourceExtension), null);

        public string Key
        {
            get => (string)GetValue(KeyProperty);
            set => SetValue(KeyProperty, value);
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // A null or empty Key gives null, so the image stays blank instead of requesting the
            // bare prefix.
            if (string.IsNullOrEmpty(Key))
            {
                return null;
            }
            return ImageSource.FromResource("Evrelor.Resources.Images." + Key, typeof(ImageResourceExtension).GetTypeInfo().Assembly);
        }
    }
}
