/*
 * Builds in code the header row of the page's address section. The row is a white horizontal strip
 * holding a bold label bound to LabelAddress and two arrow icons, whose visibility follows the
 * Expanded property of the page element named addressView. AddressHeaderTemplate needs its root
 * field set before LoadDataTemplate runs, because both the addressView lookup and the resource
 * lookup go through that page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Equipments {
    public partial class EquipmentDetailPage: Xamarin.Forms.ContentPage {
        sealed class AddressHeaderTemplate {
            internal object[] parentValues;
            internal EquipmentDetailPage root;
            public AddressHeaderTemplate () {}
            internal object LoadDataTemplate () {
                var __self = new StackLayout () {
                    BackgroundColor = Color.White, 
                    HeightRequest = 40d, 
                    HorizontalOptions = LayoutOptions.FillAndExpand, 
                    Orientation = StackOrientation.Horizontal, 
                    VerticalOptions = LayoutOptions.Center
                };
                // Gives each created header its own name scope, so names registered inside one
                // instance don't clash with the page or with other headers.
                NameScope.SetNameScope (__self, new NameScope ());

                var label = new Label () {
                    Margin = new Thickness (8, 0, 8, 0), 
                    FontAttributes = FontAttributes.Bold, 
                    FontSize = 16d, 
                    HorizontalOptions = LayoutOptions.StartAndExpand, 
                    TextColor = Color.Black, 
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                label.SetBinding (Label.TextProperty, new Binding ("LabelAddress"));
                __self.Children.Add (label);

                // With no root, addressView is null and the two icon bindings below are made
                // without an explicit source.
                var addressView = root?.FindByName<object> ("addressView");

                // The icons are disabled, so they only show state and don't react to taps.
                var iconUp = new ImageButton () {
                    Padding = new Thickness (5), 
                    IsEnabled = false, 
                    BackgroundColor = Color.Transparent, 
                    HorizontalOptions = LayoutOptions.End
                };
                iconUp.SetBinding (VisualElement.IsVisibleProperty, new Binding ("Expanded", source: addressView));
                iconUp.Source = LoadImage ("ic_up.png");
                iconUp.VerticalOptions = LayoutOptions.CenterAndExpand;
                __self.Children.Add (iconUp);

                var iconDown = new ImageButton () {
                    Padding = new Thickness (5), 
                    IsEnabled = false, 
                    BackgroundColor = Color.Transparent, 
                    HorizontalOptions = LayoutOptions.End
                };
                // This binds to the same Expanded property but runs it through
                // ReverseBoolConverter, so the down arrow shows while the up arrow is hidden and
                // the other way round.
                iconDown.SetBinding (VisualElement.IsVisibleProperty, new Binding ("Expanded", converter: FindResource ("ReverseBoolConverter") as IValueConverter, source: addressView));
                iconDown.Source = LoadImage ("ic_down.png");
                iconDown.VerticalOptions = LayoutOptions.CenterAndExpand;
                __self.Children.Add (iconDown);

                return __self;
            }

            /// <summary>
            /// Resolves the image by setting the extension's Key and calling ProvideValue with no
            /// service provider.
            /// </summary>
            static ImageSource LoadImage (string key) {
                var extension = new ImageResourceExtension ();
                extension.SetValue (ImageResourceExtension.KeyProperty, key);
                return (ImageSource)((IMarkupExtension)extension).ProvideValue (null);
            }

            /// <summary>
            /// Searches the page's own resources before the application's. It returns null when
            /// neither dictionary is available or has the key, so callers must cope with a null
            /// result.
            /// </summary>
            object FindResource (string key) {
                object value;
                if (root != null && root.Resources != null && root.Resources.TryGetValue (key, out value))
                    return value;
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue (key, out value))
                    return value;
                return null;
            }
        }
        sealed partial class TemplateLoader {
            internal object[] parentValues;
            internal EquipmentDetailPage root;
            public TemplateLoader () {}
        }
    }
}
