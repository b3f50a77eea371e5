/*
 * Builds the data template for one expandable section per bound item, whose expanded state follows
 * the item's IsExpanded and whose content is the Cerfa 15497 template.
 */
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Internals;
using Acr.UserDialogs;
using Evrelor.Models;

namespace Evrelor.Views.Interventions
{
    public partial class NewInterventionPage : Xamarin.Forms.Controls.ExtendContentPage
    {
        private DataTemplate CreateSectionTemplate()
        {
            // The factory runs each time the template is instantiated, so every item gets its own
            // section and name scope.
            return new DataTemplate(() =>
            {
                var section = new ExpandableView();

                // A separate scope per section lets the name "section" be registered in each
                // instance without clashing.
                var nameScope = new NameScope();
                NameScope.SetNameScope(section, nameScope);
                ((INameScope)nameScope).RegisterName("section", section);
                // Keeps any StyleId already set.
                if (section.StyleId == null)
                {
                    section.StyleId = "section";
                }

                section.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(0d));
                section.SetValue(Frame.CornerRadiusProperty, 0f);
                section.SetBinding(ExpandableView.ExpandedProperty, new Binding("IsExpanded"));
                section.SetValue(Frame.HasShadowProperty, false);
                section.SetValue(ExpandableView.SpacingProperty, 0d);
                section.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                section.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
                // This is the overload taking the view, not a recursive call to this method.
                section.SetValue(ExpandableView.HeaderTemplateProperty, CreateSectionTemplate(section));
                section.SetValue(ExpandableView.ContentTemplateProperty, CreateCerfa15497Template());

                return section;
            });
        }
    }
}
