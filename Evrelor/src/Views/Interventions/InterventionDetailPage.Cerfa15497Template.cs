/*
 * Builds, in code, the templates that render the form sections listed in
 * Intervention.ListCerfa15497. The outer template stacks a light grey horizontal separator above
 * an ExtendedStackLayout, which repeats the section template once per list item. Each section is a
 * flat ExpandableView whose open state follows the item's IsExpanded, with its header and body
 * supplied by CreateSectionHeaderTemplate and CreateCerfa15497SectionContentTemplate.
 */
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    public partial class InterventionDetailPage : ContentPage
    {
        private DataTemplate CreateCerfa15497Template()
        {
            return new DataTemplate(() =>
            {
                var container = new StackLayout
                {
                    Spacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                var separator = new Separator
                {
                    BackgroundColor = new Color(0.8, 0.8, 0.8, 1),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start
                };
                separator.SetValue(Separator.OrientationProperty, Separator.SeparatorOrientation.Horizontal);
                container.Children.Add(separator);

                var sections = new ExtendedStackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // The path resolves against the binding context that the outer template's
                // container receives.
                sections.SetBinding(ExtendedStackLayout.ItemsSourceProperty, "Intervention.ListCerfa15497");
                // The literal must be a double (0d), because a boxed int does not match the
                // property's type and SetValue rejects it.
                sections.SetValue(StackLayout.SpacingProperty, 0d);
                sections.SetValue(ExtendedStackLayout.ItemTemplateProperty, CreateCerfa15497SectionTemplate());
                container.Children.Add(sections);

                return container;
            });
        }

        private DataTemplate CreateCerfa15497SectionTemplate()
        {
            return new DataTemplate(() =>
            {
                var section = new ExpandableView();
                // Each section gets its own name scope, so "section" names only this instance and
                // never clashes across repeated items.
                var scope = new NameScope();
                NameScope.SetNameScope(section, scope);
                ((INameScope)scope).RegisterName("section", section);
                if (section.StyleId == null)
                {
                    section.StyleId = "section";
                }

                section.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(0));
                // Frame.CornerRadiusProperty holds a float, hence 0f.
                section.SetValue(Frame.CornerRadiusProperty, 0f);
                // The path is relative to each list item.
                section.SetBinding(ExpandableView.ExpandedProperty, "IsExpanded");
                section.SetValue(Frame.HasShadowProperty, false);
                section.SetValue(ExpandableView.SpacingProperty, 0d);
                section.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
                section.SetValue(ExpandableView.HeaderTemplateProperty, CreateSectionHeaderTemplate());
                section.SetValue(ExpandableView.ContentTemplateProperty, CreateCerfa15497SectionContentTemplate());

                return section;
            });
        }
    }
}
