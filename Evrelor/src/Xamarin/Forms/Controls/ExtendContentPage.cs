using System;

namespace Xamarin.Forms.Controls
{
    /// <summary>
    /// A page that can take over the back button and the toolbar's up arrow: the platform runs
    /// CustomBackButtonAction instead of going back when the action is set.
    /// </summary>
    public class ExtendContentPage : ContentPage
    {
        public static readonly BindableProperty EnableBackButtonOverrideProperty =
            BindableProperty.Create(nameof(EnableBackButtonOverride), typeof(bool), typeof(ExtendContentPage), false);

        public bool EnableBackButtonOverride
        {
            get => (bool)GetValue(EnableBackButtonOverrideProperty);
            set => SetValue(EnableBackButtonOverrideProperty, value);
        }

        public Action CustomBackButtonAction { get; set; }
    }
}
