/*
 * Builds, in code, the header for an equipment section: a light grey 1-unit separator, a
 * horizontal bar, and another separator. The bar holds a bold title bound to TextEquipment and two
 * arrow images. Their visibility is bound to the Expanded property of the element named
 * EquipmentV, so they show opposite states. That element is found through the name scopes of the
 * objects in parentValues. Resources are looked up on those same parents first, then on the
 * application.
 */
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Issues
{
    public partial class NewIssuePage : Xamarin.Forms.Controls.ExtendContentPage
    {
        private sealed partial class EquipmentHeaderTemplate
        {
            /// <summary>
            /// Returns the root StackLayout typed as object. The name and resource lookups read
            /// parentValues, so it must hold the enclosing elements before this runs.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var rootLayout = new StackLayout
                {
                    Spacing = 0.0
                };

                // The separators above and below frame the grey bar as a section break.
                rootLayout.Children.Add(CreateSeparator());

                var headerLayout = new StackLayout
                {
                    Spacing = 0.0,
                    BackgroundColor = Color.WhiteSmoke,
                    HeightRequest = 38.0,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center
                };

                var titleLabel = new Label
                {
                    FontSize = 14.0,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Margin = new Thickness(10.0, 0.0, 10.0, 0.0),
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // This binding has no explicit source, so it resolves against whatever
                // BindingContext the returned layout receives.
                titleLabel.SetBinding(Label.TextProperty, "TextEquipment");
                headerLayout.Children.Add(titleLabel);

                // This is null when no parent in parentValues has a name scope containing
                // EquipmentV.
                var equipmentView = FindByName("EquipmentV");

                var upButton = CreateArrowButton();
                upButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: equipmentView));
                upButton.Source = LoadImage("ic_up.png");
                headerLayout.Children.Add(upButton);

                var downButton = CreateArrowButton();
                // If ReverseBoolConverter is not found, the `as` cast gives a null converter, and
                // this arrow would then follow Expanded unreversed, just like the up arrow.
                downButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", converter: FindResource("ReverseBoolConverter") as IValueConverter, source: equipmentView));
                downButton.Source = LoadImage("ic_down.png");
                headerLayout.Children.Add(downButton);

                rootLayout.Children.Add(headerLayout);

                rootLayout.Children.Add(CreateSeparator());

                return rootLayout;
            }

            private static BoxView CreateSeparator()
            {
                return new BoxView
                {
                    BackgroundColor = new Color(0.800000011920929, 0.800000011920929, 0.800000011920929, 1.0),
                    HeightRequest = 1.0,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
            }

            private static ImageButton CreateArrowButton()
            {
                return new ImageButton
                {
                    Padding = new Thickness(5.0),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    IsEnabled = false,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
            }

            private static ImageSource LoadImage(string key)
            {
                var imageResource = new ImageResourceExtension();
                imageResource.SetValue(ImageResourceExtension.KeyProperty, key);
                // The image key is resolved through the markup extension with no service provider
                // passed.
                return (ImageSource)((IMarkupExtension)imageResource).ProvideValue(null);
            }

            private object FindByName(string name)
            {
                // Parents are checked in order, and the first name scope that contains the name
                // wins.
                foreach (var parent in parentValues)
                {
                    if (parent is BindableObject bindable)
                    {
                        var scope = NameScope.GetNameScope(bindable);
                        var found = scope?.FindByName(name);
                        if (found != null)
                            return found;
                    }
                }
                return null;
            }

            private object FindResource(string key)
            {
                foreach (var parent in parentValues)
                {
                    // Parent resources are searched before Application.Current, so a parent's
                    // entry overrides an application-wide entry with the same key.
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                        return value;
                }

                var application = Application.Current;
                if (application != null && application.Resources != null && application.Resources.TryGetValue(key, out var applicationValue))
                    return applicationValue;

                // The result is null when the key exists nowhere, and callers must handle that.
                return null;
            }
        }
    }
}
