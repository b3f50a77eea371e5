/*
 * Builds a white, top-aligned container holding one rounded dropdown whose visibility, enabled
 * state, items, selection and command all come from bindings, so the view's inherited
 * BindingContext must expose the named properties.
 */
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Evrelor.Effects;
using TinyMvvm;
using Evrelor.ViewModels.Issues;
using Evrelor.Models;
using Evrelor.Helpers;
using Evrelor.ViewModels;
using Acr.UserDialogs.Infrastructure;
using Evrelor.Services;
using Plugin.Geolocator;
using Newtonsoft.Json;
using Plugin.Media.Abstractions;
using Plugin.Media;

namespace Evrelor.Views.Issues
{
    public partial class NewIssuePage : ExtendContentPage
    {
        private View CreateFilialePickerTemplate()
        {
            var layout = new StackLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                VerticalOptions = LayoutOptions.Start
            };

            // Each item is displayed by its Nom property, because ItemDisplayBinding points at
            // that path.
            var picker = new ExtendedPicker
            {
                HeightRequest = 40,
                MinimumHeightRequest = 40,
                Margin = new Thickness(16, 10, 16, 0),
                TitleColor = Color.FromHex("#C6C6C6"),
                FontSize = 16,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ItemDisplayBinding = new Binding("Nom"),
                TextColor = Color.FromHex("#233E77"),
                VerticalOptions = LayoutOptions.Start
            };
            picker.SetValue(ExtendedPicker.RightImageProperty, "ico_arrow_down");
            picker.SetValue(ExtendedPicker.BorderColorProperty, Color.FromHex("#C6C6C6"));
            // Visibility and editability follow IsShowTypeOfActivity and IsCanEditTypeOfActivity,
            // so the picker can be hidden or made read-only without rebuilding it.
            picker.SetBinding(VisualElement.IsVisibleProperty, "IsShowTypeOfActivity");
            picker.SetBinding(VisualElement.IsEnabledProperty, "IsCanEditTypeOfActivity");

            var title = new TranslateExtension();
            title.SetValue(TranslateExtension.KeyProperty, "picker_title_select");
            // ProvideValue is called once here, so Title is a plain string fixed at construction
            // rather than a live binding.
            picker.Title = ((IMarkupExtension)title).ProvideValue(null) as string;

            picker.SetBinding(ExtendedPicker.CommandProperty, "FilialeSelectedCommand");
            picker.SetBinding(Picker.ItemsSourceProperty, "ListFiliale");
            // The selection is exchanged as a position in ListFiliale, not as an item, so
            // SelectedFiliale must stay in step with that list's order.
            picker.SetBinding(Picker.SelectedIndexProperty, "SelectedFiliale");
            picker.Effects.Add(new RoundedEffect());

            layout.Children.Add(picker);
            return layout;
        }
    }
}
