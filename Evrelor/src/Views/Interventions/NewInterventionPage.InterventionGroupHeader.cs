/*
 * Builds the header view for an intervention group in code: a stack with a thin light-gray rule
 * above and below a whitesmoke row holding a bold bound title and two arrow icons. The up icon
 * binds IsVisible to the Expanded value of a view found by name, and the down icon binds to the
 * same value through a converter looked up by key. LoadDataTemplate finds that view with
 * FindReference, the converter with FindResource, and both icons with LoadImage. Both lookups
 * search parentValues in order and return null when nothing matches.
 */
namespace Evrelor.Views.Interventions
{
    using Xamarin.Forms;
    using Xamarin.Forms.Extensions;
    using Xamarin.Forms.Internals;
    using Xamarin.Forms.Xaml;

    public partial class NewInterventionPage : global::Xamarin.Forms.Controls.ExtendContentPage
    {
        private sealed partial class InterventionGroupHeaderTemplate
        {
            internal object LoadDataTemplate()
            {
                // This is null when parentValues is null or no name scope in it knows this name;
                // it serves as the explicit source for both icon bindings.
                var groupView = FindReference("InterventionGroupV");

                var header = new StackLayout
                {
                    Spacing = 0
                };

                header.Children.Add(new BoxView
                {
                    BackgroundColor = Color.LightGray,
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                });

                var row = new StackLayout
                {
                    Spacing = 0,
                    BackgroundColor = Color.WhiteSmoke,
                    HeightRequest = 38,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center
                };

                var title = new Label
                {
                    FontSize = 14,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Margin = new Thickness(10, 0, 10, 0),
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // No source is given, so the title text comes from the header's binding context
                // rather than from groupView.
                title.SetBinding(Label.TextProperty, "LabelTextInterventionGroup");
                row.Children.Add(title);

                // The icon is disabled, so it shows state but does not take taps.
                var expandedButton = new ImageButton
                {
                    Padding = new Thickness(5),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    IsEnabled = false
                };
                // The source is set explicitly, so visibility follows groupView's Expanded value,
                // not the item's binding context.
                expandedButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: groupView));
                expandedButton.Source = LoadImage("ic_up.png");
                expandedButton.VerticalOptions = LayoutOptions.CenterAndExpand;
                row.Children.Add(expandedButton);

                var collapsedButton = new ImageButton
                {
                    Padding = new Thickness(5),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    IsEnabled = false
                };
                // The cast throws if the resource under this key is not an IValueConverter; a null
                // lookup passes through as a null converter.
                var reverseBoolConverter = (IValueConverter)FindResource("ReverseBoolConverter");
                collapsedButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", converter: reverseBoolConverter, source: groupView));
                collapsedButton.Source = LoadImage("ic_down.png");
                collapsedButton.VerticalOptions = LayoutOptions.CenterAndExpand;
                row.Children.Add(collapsedButton);

                header.Children.Add(row);

                header.Children.Add(new BoxView
                {
                    BackgroundColor = Color.LightGray,
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                });

                // The header is returned as object, so the caller receives the StackLayout
                // untyped.
                return header;
            }

            private object FindReference(string name)
            {
                // With no parent values there is nothing to search, so the lookup fails with null.
                if (parentValues == null)
                    return null;

                // The first parent whose name scope knows the name wins, so earlier entries shadow
                // later ones.
                foreach (var value in parentValues)
                {
                    if (value is BindableObject bindable)
                    {
                        // Parents without a name scope yield null here and are skipped rather than
                        // throwing.
                        var found = NameScope.GetNameScope(bindable)?.FindByName(name);
                        if (found != null)
                            return found;
                    }
                }

                return null;
            }

            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var value in parentValues)
                    {
                        // Resources on parent elements are checked before application resources,
                        // so a local entry with the same key overrides the application entry.
                        if (value is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var resource))
                            return resource;
                    }
                }

                // When there is no current application, or it has no resources, the lookup ends
                // with null.
                var resources = Application.Current?.Resources;
                if (resources != null && resources.TryGetValue(key, out var appResource))
                    return appResource;

                return null;
            }

            private static ImageSource LoadImage(string key)
            {
                var extension = new ImageResourceExtension();
                // The key is set as a bindable property before ProvideValue is called, since the
                // extension reads it then.
                extension.SetValue(ImageResourceExtension.KeyProperty, key);
                // No service provider is passed, so the extension resolves the image from the key
                // alone; the result is cast to ImageSource.
                return (ImageSource)((IMarkupExtension)extension).ProvideValue(null);
            }
        }
    }
}
