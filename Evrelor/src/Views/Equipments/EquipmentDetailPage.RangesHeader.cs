/*
 * Builds in code the header row of a section labelled "Gammes:": a white, 40-unit-high horizontal
 * bar holding a bold label and two arrow images. Both arrows are disabled ImageButtons that act
 * only as indicators. Their visibility binds to the Expanded property of the page element named
 * "gameView": the up arrow binds directly and the down arrow through ReverseBoolConverter. The
 * root field must be set before LoadDataTemplate runs, because the name lookup and the resource
 * lookup both go through it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Equipments
{
    public partial class EquipmentDetailPage : ContentPage
    {
        private sealed class RangesHeaderTemplate
        {
            internal object[] parentValues;

            /// <summary>
            /// Owning page, used to find gameView by name and to reach the page-level resources.
            /// </summary>
            internal EquipmentDetailPage root;

            internal object LoadDataTemplate()
            {
                StackLayout stackLayout = new StackLayout();
                stackLayout.BackgroundColor = Color.White;
                stackLayout.HeightRequest = 40.0;
                stackLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
                stackLayout.Orientation = StackOrientation.Horizontal;
                stackLayout.VerticalOptions = LayoutOptions.Center;

                Label label = new Label();
                label.Margin = new Thickness(8.0, 0.0, 8.0, 0.0);
                label.FontAttributes = FontAttributes.Bold;
                label.FontSize = 16.0;
                label.HorizontalOptions = LayoutOptions.StartAndExpand;
                label.Text = "Gammes:";
                label.TextColor = Color.Black;
                label.VerticalOptions = LayoutOptions.CenterAndExpand;
                stackLayout.Children.Add(label);

                // Looked up once per template load, and the same object is the binding source for
                // both arrows.
                object gameView = root.FindByName("gameView");

                ImageButton imageButton = new ImageButton();
                imageButton.Padding = new Thickness(5.0);
                imageButton.IsEnabled = false;
                imageButton.BackgroundColor = Color.Transparent;
                imageButton.HorizontalOptions = LayoutOptions.End;
                // Shown while gameView.Expanded is true.
                imageButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: gameView));
                imageButton.Source = CreateImage("ic_up.png");
                imageButton.VerticalOptions = LayoutOptions.CenterAndExpand;
                stackLayout.Children.Add(imageButton);

                ImageButton imageButton2 = new ImageButton();
                imageButton2.Padding = new Thickness(5.0);
                imageButton2.IsEnabled = false;
                imageButton2.BackgroundColor = Color.Transparent;
                imageButton2.HorizontalOptions = LayoutOptions.End;
                // Resolved through FindResource, so a converter in the page's resources takes
                // precedence over one in the application's resources.
                IValueConverter reverseBoolConverter = (IValueConverter)FindResource("ReverseBoolConverter");
                // Same source and path as the up arrow, but the value passes through the converter
                // before it sets IsVisible.
                imageButton2.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", converter: reverseBoolConverter, source: gameView));
                imageButton2.Source = CreateImage("ic_down.png");
                imageButton2.VerticalOptions = LayoutOptions.CenterAndExpand;
                stackLayout.Children.Add(imageButton2);
                return stackLayout;
            }

            /// <summary>
            /// Calls the markup extension's ProvideValue directly with a null service provider, so
            /// the extension must be able to work without one.
            /// </summary>
            private static ImageSource CreateImage(string key)
            {
                ImageResourceExtension imageResourceExtension = new ImageResourceExtension();
                imageResourceExtension.SetValue(ImageResourceExtension.KeyProperty, key);
                return (ImageSource)((IMarkupExtension)imageResourceExtension).ProvideValue(null);
            }

            private object FindResource(string key)
            {
                if (root.Resources.TryGetValue(key, out object value))
                {
                    return value;
                }
                // Fallback when the page has no entry for the key.
                return Application.Current.Resources[key];
            }
        }

        private sealed partial class lj
        {
            internal object[] parentValues;

            internal EquipmentDetailPage root;
        }
    }
}
