/*
 * Builds a data template whose factory creates a white stack layout holding one picker. The
 * picker's title comes from a translation key. Its visibility, enabled state, items, selected
 * index and command are all bound by name to whatever binding context the generated layout
 * receives.
 */
using FFImageLoading.Forms;
using Newtonsoft.Json;
using Evrelor.Controls;
using Evrelor.Effects;
using Evrelor.Helpers;
using Evrelor.Services;
using Evrelor.ViewModels;
using Evrelor.ViewModels.Interventions;
using Plugin.Connectivity;
using Plugin.Geolocator;
using Plugin.LocalNotification;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Settings;
using Plugin.SimpleAudioPlayer;
using Rg.Plugins.Popup.Pages;
using Syncfusion.Licensing;
using TinyMVVM;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace Evrelor.Views.Interventions
{
    public partial class NewInterventionPage : ExtendContentPage
    {
        private DataTemplate CreateFilialeTemplate()
        {
            // The factory runs once per instantiation of the template, so each use gets its own
            // layout and picker rather than sharing one control.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    BackgroundColor = Color.White,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.Start
                };

                var translate = new TranslateExtension();
                // The title is resolved here by calling ProvideValue with a null service provider
                // and assigned as a plain string, so it is fixed when the picker is created rather
                // than bound.
                translate.SetValue(TranslateExtension.KeyProperty, "picker_title_select");

                var picker = new Xamarin.Forms.Controls.ExtendedPicker
                {
                    HeightRequest = 40,
                    MinimumHeightRequest = 40,
                    Title = (string)((IMarkupExtension)translate).ProvideValue(null),
                    Margin = new Thickness(16, 10, 16, 0),
                    TitleColor = Color.FromHex("#C6C6C6"),
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    ItemDisplayBinding = new Binding("Nom"),
                    TextColor = Color.FromHex("#233E77"),
                    VerticalOptions = LayoutOptions.Start
                };
                picker.SetValue(Xamarin.Forms.Controls.ExtendedPicker.RightImageProperty, "ico_arrow_down");
                picker.SetValue(Xamarin.Forms.Controls.ExtendedPicker.BorderColorProperty, Color.FromHex("#C6C6C6"));
                // These paths are looked up on the inherited binding context at runtime; a path
                // that does not exist there simply leaves the property at its default.
                picker.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, "IsShowTypeOfActivity");
                picker.SetBinding(Xamarin.Forms.VisualElement.IsEnabledProperty, "IsCanEditTypeOfActivity");
                picker.SetBinding(Xamarin.Forms.Controls.ExtendedPicker.CommandProperty, "FilialeSelectedCommand");
                picker.SetBinding(Xamarin.Forms.Picker.ItemsSourceProperty, "ListFiliale");
                // SelectedFiliale feeds SelectedIndex, so it holds a position in ListFiliale (for
                // example 0 for the first entry, -1 for none) rather than the selected object.
                picker.SetBinding(Xamarin.Forms.Picker.SelectedIndexProperty, "SelectedFiliale");
                picker.Effects.Add(new RoundedEffect());

                layout.Children.Add(picker);
                return layout;
            });
        }
    }
}
