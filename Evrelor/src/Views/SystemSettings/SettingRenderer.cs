/*
 * Binds one Setting to a row in both directions. Setting the Setting property refreshes the label
 * and the switch through Show. Flipping the switch writes "1" or "0" back into the bound Setting
 * and raises its Value change. Because both directions go through the same switch, the write-back
 * runs only when the switch disagrees with the stored value.
 */
using Evrelor.Models;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.Views.SystemSettings
{
    /// <summary>
    /// One setting's row: its name and a switch. The settings that follow the web, or are always
    /// off on the phone, are shown but cannot be changed.
    /// </summary>
    public class SettingRenderer : ContentView
    {
        /// <summary>
        /// Every assignment, null included, redraws the row through Show, so the binding alone
        /// keeps the row current.
        /// </summary>
        public static readonly BindableProperty SettingProperty = BindableProperty.Create(nameof(Setting), typeof(Setting),
            typeof(SettingRenderer), null, propertyChanged: (bindable, oldValue, newValue) => ((SettingRenderer)bindable).Show((Setting)newValue));

        public Setting Setting
        {
            get => (Setting)GetValue(SettingProperty);
            set => SetValue(SettingProperty, value);
        }

        readonly Label name = new Label { FontSize = 16, TextColor = Color.Black, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center };

        readonly Switch toggle = new Switch { VerticalOptions = LayoutOptions.Center };

        public SettingRenderer()
        {
            Padding = new Thickness(10, 5);
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { name, toggle } };
            // Show also sets IsToggled, which fires this handler. The IsOn comparison turns that
            // echo into a no-op, so only a real flip changes the Setting.
            toggle.Toggled += (sender, e) =>
            {
                var setting = Setting;
                if (setting != null && AppSettings.IsOn(setting.Value) != e.Value)
                {
                    setting.Value = e.Value ? "1" : "0";
                    setting.OnPropertyChanged(nameof(Setting.Value));
                }
            };
        }

        void Show(Setting setting)
        {
            // A null setting gives an empty name, a switch that is off, and a switch that cannot
            // be changed.
            name.Text = setting?.Name?.GetValue();
            toggle.IsToggled = setting != null && AppSettings.IsOn(setting.Value);
            toggle.IsEnabled = setting != null && !Settings.LIST_SETTING_ALWAYS_DISABLE.Contains(setting.Name)
                && !Settings.LIST_SETTING_NEED_DISABLE_FOLLOW_WEB.Contains(setting.Name);
        }
    }
}
