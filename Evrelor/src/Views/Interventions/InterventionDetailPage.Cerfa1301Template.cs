/*
 * Builds in code the Cerfa 1301 section of the intervention detail page as a vertical stack: a
 * grey separator, a list bound to Intervention.Cerfa1301, a bold statement label, a nature-of-work
 * repeater, a second label and an affected-elements repeater. Each list gets an item template
 * whose factory is a nested loader object. Before the template is handed to its list, that loader
 * is given root and a parentValues array holding its template, its list and this layout, followed
 * by this loader's own parentValues. The two repeaters are shown or hidden through
 * HasDataConverter, found first in the page's resources and then in the application's.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Controls;

namespace Evrelor.Views.Interventions
{
    public partial class InterventionDetailPage : ContentPage
    {
        private sealed partial class Cerfa1301Template
        {
            /// <summary>
            /// Chain of enclosing objects, innermost first; must be non-null before
            /// LoadDataTemplate runs, since Concat throws ArgumentNullException on a null source.
            /// </summary>
            internal object[] parentValues;
            /// <summary>
            /// Owning page, read for resource lookup and passed unchanged to every child loader;
            /// must be set before LoadDataTemplate, which reads it through HasDataConverter.
            /// </summary>
            internal InterventionDetailPage root;

            private IValueConverter HasDataConverter
            {
                get
                {
                    // The page's own resources take precedence, so a page-level entry overrides
                    // the application-wide one.
                    if (root.Resources != null && root.Resources.TryGetValue("HasDataConverter", out var converter))
                        return (IValueConverter)converter;
                    // Uses the indexer without a check, so the key has to exist in the application
                    // resources when the page defines none.
                    return (IValueConverter)Application.Current.Resources["HasDataConverter"];
                }
            }

            internal object LoadDataTemplate()
            {
                var layout = new StackLayout();
                // Zero spacing keeps the separator and the lists flush against each other.
                layout.SetValue(StackLayout.SpacingProperty, 0d);
                layout.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);

                var separator = new Separator();
                separator.SetValue(VisualElement.BackgroundColorProperty, Color.FromRgba(204, 204, 204, 255));
                separator.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                separator.SetValue(Separator.OrientationProperty, Separator.SeparatorOrientation.Horizontal);
                separator.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
                layout.Children.Add(separator);

                var cerfaList = new ExtendedStackLayout();
                cerfaList.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                // The path resolves against the layout's inherited BindingContext.
                cerfaList.SetBinding(ExtendedStackLayout.ItemsSourceProperty, new Binding("Intervention.Cerfa1301"));
                cerfaList.SetValue(StackLayout.SpacingProperty, 0d);
                var cerfaLoader = new Cerfa1301RowTemplate();
                // DataTemplate calls this factory each time it needs a new row view, so every row
                // is built fresh by the loader.
                var cerfaTemplate = new DataTemplate(cerfaLoader.LoadDataTemplate);
                // Prepends three entries, so a parent chain of n objects gives the row loader n +
                // 3, for example [cerfaTemplate, cerfaList, layout, ...parentValues].
                cerfaLoader.parentValues = new object[] { cerfaTemplate, cerfaList, layout }.Concat(parentValues).ToArray();
                cerfaLoader.root = root;
                cerfaList.SetValue(ExtendedStackLayout.ItemTemplateProperty, cerfaTemplate);
                layout.Children.Add(cerfaList);

                var attestationLabel = new Label();
                attestationLabel.SetValue(View.MarginProperty, new Thickness(16, 10, 16, 0));
                attestationLabel.SetValue(Label.FontAttributesProperty, FontAttributes.Bold);
                attestationLabel.SetValue(Label.FontSizeProperty, 16d);
                attestationLabel.SetValue(Label.TextColorProperty, Color.Black);
                attestationLabel.SetValue(Label.TextProperty, "J'atteste que sur la période de deux ans précédant ou suivant la réalisation des travaux décrits dans la présente attestation, les travaux :");
                layout.Children.Add(attestationLabel);

                var natureList = new RepeaterView();
                // Visibility and ItemsSource share one path; only the visibility binding goes
                // through the converter.
                natureList.SetBinding(VisualElement.IsVisibleProperty, new Binding("Intervention.Cerfa1301_nature_travaux.ListCerfa1301_nature_travaux", converter: HasDataConverter));
                natureList.SetValue(View.MarginProperty, new Thickness(18, 10, 16, 0));
                natureList.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                natureList.SetBinding(RepeaterView.ItemsSourceProperty, new Binding("Intervention.Cerfa1301_nature_travaux.ListCerfa1301_nature_travaux"));
                natureList.SetValue(RepeaterView.SpacingProperty, 8d);
                natureList.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
                natureList.SetValue(ScrollView.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Never);
                var natureLoader = new NatureOfWorkItemTemplate();
                var natureTemplate = new DataTemplate(natureLoader.LoadDataTemplate);
                // Same chaining as for the row loader, with this repeater's template and list at
                // the head.
                natureLoader.parentValues = new object[] { natureTemplate, natureList, layout }.Concat(parentValues).ToArray();
                natureLoader.root = root;
                natureList.SetValue(RepeaterView.ItemTemplateProperty, natureTemplate);
                layout.Children.Add(natureList);

                var elementsLabel = new Label();
                elementsLabel.SetValue(View.MarginProperty, new Thickness(16, 10, 16, 0));
                elementsLabel.SetValue(Label.FontAttributesProperty, FontAttributes.Bold);
                elementsLabel.SetValue(Label.FontSizeProperty, 16d);
                elementsLabel.SetValue(Label.TextColorProperty, Color.Black);
                elementsLabel.SetValue(Label.TextProperty, "Cochez les cases correspondant aux éléments affectés (si applicable)");
                layout.Children.Add(elementsLabel);

                var elementsList = new RepeaterView();
                elementsList.SetBinding(VisualElement.IsVisibleProperty, new Binding("Intervention.Cerfa1301_nature_travaux_elements_affectes.ListCerfa1301_nature_travaux_elements_affectes", converter: HasDataConverter));
                // The bottom margin of 8 is only on the last repeater, leaving space under the
                // section.
                elementsList.SetValue(View.MarginProperty, new Thickness(18, 10, 16, 8));
                elementsList.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                elementsList.SetBinding(RepeaterView.ItemsSourceProperty, new Binding("Intervention.Cerfa1301_nature_travaux_elements_affectes.ListCerfa1301_nature_travaux_elements_affectes"));
                elementsList.SetValue(RepeaterView.SpacingProperty, 8d);
                elementsList.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
                elementsList.SetValue(ScrollView.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Never);
                var elementsLoader = new ElementsItemTemplate();
                var elementsTemplate = new DataTemplate(elementsLoader.LoadDataTemplate);
                // Same chaining again, with the elements template and list at the head.
                elementsLoader.parentValues = new object[] { elementsTemplate, elementsList, layout }.Concat(parentValues).ToArray();
                elementsLoader.root = root;
                elementsList.SetValue(RepeaterView.ItemTemplateProperty, elementsTemplate);
                layout.Children.Add(elementsList);

                // Returned as the root view for whichever DataTemplate wraps this loader.
                return layout;
            }

            internal sealed partial class Cerfa1301RowTemplate
            {
                /// <summary>
                /// Receives the chain built in LoadDataTemplate, so its first three entries are its
                /// own template, the Cerfa 1301 list and the section layout.
                /// </summary>
                internal object[] parentValues;
                internal InterventionDetailPage root;
            }
        }
    }
}
