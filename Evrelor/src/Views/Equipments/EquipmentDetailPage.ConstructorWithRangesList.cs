/*
 * Builds the detail page's section templates in code. One section is a horizontal gray separator
 * above a repeater bound to ListGamme, whose items render as gray framed labels showing FullTitle
 * and run ViewGammeCommand when tapped. Item colors come from a resource lookup that checks the
 * page's resources before the application's, so each item template needs its root page set before
 * it loads.
 */
using System.Collections.Generic;
using Evrelor.ViewModels.Equipments;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Equipments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EquipmentDetailPage : ContentPage
    {
        public EquipmentDetailPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A page-level entry shadows an application-level entry with the same key. A key found in
        /// neither throws KeyNotFoundException, so a missing color fails with its key named instead
        /// of a null reaching the Color casts.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // Application.Current can be null, in which case the null-conditional skips straight
            // to the throw.
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            throw new KeyNotFoundException("StaticResource not found for key " + key);
        }

        private sealed partial class GammeSectionTemplate
        {
            internal object LoadDataTemplate()
            {
                var layout = new StackLayout { Spacing = 0d };

                var separator = new Separator
                {
                    BackgroundColor = new Color(0.8, 0.8, 0.8, 1d),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start
                };
                separator.SetValue(Separator.OrientationProperty, Separator.SeparatorOrientation.Horizontal);
                layout.Children.Add(separator);

                var repeater = new RepeaterView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                // Both paths are resolved against the section's BindingContext, so that context
                // must expose ListGamme and ViewGammeCommand.
                repeater.SetBinding(RepeaterView.ItemTappedCommandProperty, "ViewGammeCommand");
                repeater.SetBinding(RepeaterView.ItemsSourceProperty, "ListGamme");

                // Passing root lets each item resolve its colors through the page; a null root
                // makes the first item's build throw.
                var itemTemplate = new GammeItemTemplate { root = root };
                // The method group becomes the DataTemplate factory, so each item gets its own
                // freshly built StackLayout.
                repeater.SetValue(RepeaterView.ItemTemplateProperty, new DataTemplate(itemTemplate.LoadDataTemplate));
                layout.Children.Add(repeater);

                return layout;
            }

            internal sealed class GammeItemTemplate
            {
                /// <summary>
                /// Must be assigned before LoadDataTemplate runs, because both color lookups
                /// dereference it.
                /// </summary>
                internal EquipmentDetailPage root;

                public GammeItemTemplate()
                {
                }

                internal object LoadDataTemplate()
                {
                    var layout = new StackLayout { Spacing = 0d };

                    var frame = new Frame
                    {
                        Margin = new Thickness(8d),
                        HasShadow = false,
                        Padding = new Thickness(8d, 10d),
                        BackgroundColor = (Color)root.FindStaticResource("SeparatorGray")
                    };

                    var label = new Label
                    {
                        FontSize = 12d,
                        TextColor = (Color)root.FindStaticResource("MenuColor")
                    };
                    // Resolved against each ListGamme element, not against the page's view model.
                    label.SetBinding(Label.TextProperty, "FullTitle");

                    frame.Content = label;
                    layout.Children.Add(frame);

                    return layout;
                }
            }
        }

        private sealed partial class NextSectionTemplate
        {
            internal object[] parentValues;
            internal EquipmentDetailPage root;

            public NextSectionTemplate()
            {
            }
        }
    }
}
