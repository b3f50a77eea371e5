/*
 * Builds the header row template for the custom fields section: a thin grey rule, a WhiteSmoke bar
 * with a bold translated title and two arrow image buttons, then another grey rule. Both buttons
 * bind IsVisible to the Expanded property of CustomFieldsV. The down arrow's binding also goes
 * through a converter looked up under the key ReverseBoolConverter.
 */
using Evrelor.Effects;
using Evrelor.Models;
using Evrelor.Services;
using Evrelor.ViewModels.Interventions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    public partial class NewInterventionPage : ExtendContentPage
    {

        /// <summary>
        /// The factory lambda runs each time the template is instantiated, so every header gets its
        /// own views. The bindings name CustomFieldsV as their source, so they do not depend on the
        /// BindingContext the template is given.
        /// </summary>
        private DataTemplate CreateCustomFieldsHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var root = new StackLayout { Spacing = 0 };

                root.Children.Add(new BoxView
                {
                    BackgroundColor = new Color(0.8, 0.8, 0.8, 1),
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                });

                var header = new StackLayout
                {
                    Spacing = 0,
                    BackgroundColor = Color.WhiteSmoke,
                    HeightRequest = 38,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center
                };

                header.Children.Add(new Label
                {
                    FontSize = 14,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Text = (string)((IMarkupExtension)new TranslateExtension { Key = "label_text_further_infomations" }).ProvideValue(null),
                    Margin = new Thickness(10, 0, 10, 0),
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                });

                var collapseButton = new ImageButton
                {
                    Padding = new Thickness(5),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    IsEnabled = false,
                    Source = (ImageSource)((IMarkupExtension)new ImageResourceExtension { Key = "ic_up.png" }).ProvideValue(null),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The up arrow is bound straight to Expanded, so it is visible while the section
                // reports itself expanded.
                collapseButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: CustomFieldsV));
                header.Children.Add(collapseButton);

                // Page resources are searched first, then application resources. If neither has
                // the key, reverseBoolConverter stays null and the down arrow's binding applies no
                // conversion.
                object reverseBoolConverter;
                if (!Resources.TryGetValue("ReverseBoolConverter", out reverseBoolConverter))
                    Application.Current.Resources.TryGetValue("ReverseBoolConverter", out reverseBoolConverter);

                var expandButton = new ImageButton
                {
                    Padding = new Thickness(5),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    IsEnabled = false,
                    Source = (ImageSource)((IMarkupExtension)new ImageResourceExtension { Key = "ic_down.png" }).ProvideValue(null),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The cast throws if the resource found under that key is not an IValueConverter.
                expandButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", converter: (IValueConverter)reverseBoolConverter, source: CustomFieldsV));
                header.Children.Add(expandButton);

                root.Children.Add(header);

                // Closing rule, styled like the one above the header bar.
                root.Children.Add(new BoxView
                {
                    BackgroundColor = new Color(0.8, 0.8, 0.8, 1),
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                });

                return root;
            });
        }
    }
}
