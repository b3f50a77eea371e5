/*
 * Builds, in code, the header view for each group of a grouped list: a grey one-pixel line, a
 * light bar, then another grey line. The bar holds a bold title bound to the header's own
 * BindingContext and two arrow images. The arrows follow the Expanded value of TypeOfActivityV,
 * and a reversing converter shows one or the other.
 */
using Acr.UserDialogs;
using Evrelor.Helpers;
using Evrelor.Models;
using Evrelor.ViewModels;
using Plugin.FirebasePushNotification;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    public partial class NewInterventionPage : ExtendContentPage
    {
        /// <summary>
        /// Each read creates a new DataTemplate, which calls CreateFilialeHeader to give every
        /// header it realizes its own view tree.
        /// </summary>
        public DataTemplate FilialeHeaderTemplate => new DataTemplate(CreateFilialeHeader);

        View CreateFilialeHeader()
        {
            var header = new StackLayout { Spacing = 0 };

            header.Children.Add(new BoxView
            {
                BackgroundColor = new Color(0.8, 0.8, 0.8, 1),
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand
            });

            var bar = new StackLayout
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
            // No source is set, so TextFiliale is read from whatever BindingContext the list
            // assigns to this header view.
            title.SetBinding(Label.TextProperty, new Binding("TextFiliale"));
            bar.Children.Add(title);

            // With IsEnabled false the arrows only show state and do not react to taps.
            var upButton = new ImageButton
            {
                Padding = new Thickness(5),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                IsEnabled = false,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // The source is TypeOfActivityV, not the header's context, so every header shows the
            // same arrow for one shared Expanded value.
            upButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: TypeOfActivityV));
            var upIcon = new ImageResourceExtension();
            upIcon.SetValue(ImageResourceExtension.KeyProperty, "ic_up.png");
            upButton.Source = (ImageSource)((IMarkupExtension)upIcon).ProvideValue(null);
            bar.Children.Add(upButton);

            object reverseBoolConverter;
            // Page resources are checked first; if the key is missing there, the application
            // dictionary is indexed, and that throws KeyNotFoundException when it is missing too.
            if (!Resources.TryGetValue("ReverseBoolConverter", out reverseBoolConverter))
                reverseBoolConverter = Application.Current.Resources["ReverseBoolConverter"];

            var downButton = new ImageButton
            {
                Padding = new Thickness(5),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                IsEnabled = false,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // The reversing converter makes this arrow the opposite of the up arrow: Expanded true
            // shows up, false shows down.
            downButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", converter: (IValueConverter)reverseBoolConverter, source: TypeOfActivityV));
            var downIcon = new ImageResourceExtension();
            downIcon.SetValue(ImageResourceExtension.KeyProperty, "ic_down.png");
            downButton.Source = (ImageSource)((IMarkupExtension)downIcon).ProvideValue(null);
            bar.Children.Add(downButton);

            header.Children.Add(bar);

            header.Children.Add(new BoxView
            {
                BackgroundColor = new Color(0.8, 0.8, 0.8, 1),
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand
            });

            return header;
        }
    }
}
