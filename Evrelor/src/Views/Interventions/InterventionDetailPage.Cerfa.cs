using Xamarin.Forms;

namespace Evrelor.Views.Interventions
{
    /// <summary>
    /// The glue of the detail's Cerfa sections: the content of a Cerfa 15497 sheet and the item
    /// loaders the Cerfa 1301 list (InterventionDetailPage.Cerfa1301Template.cs) calls; all read only.
    /// </summary>
    public partial class InterventionDetailPage : ContentPage
    {
        /// <summary>
        /// One sheet: the fields of the form's sheet, bound to it and not editable.
        /// </summary>
        private DataTemplate CreateCerfa15497SectionContentTemplate()
        {
            return new DataTemplate(() =>
            {
                var layout = new StackLayout { Spacing = 5, Margin = new Thickness(16, 5, 16, 8), IsEnabled = false };
                foreach (var key in NewInterventionPage.Cerfa15497KeyNames)
                {
                    var field = new Cerfa1547NewRenderer();
                    field.SetBinding(Cerfa1547NewRenderer.CerfaProperty, new Binding("."));
                    field.SetValue(Cerfa1547NewRenderer.KeyNameProperty, key);
                    layout.Children.Add(field);
                }
                return layout;
            });
        }

        private sealed partial class Cerfa1301Template
        {
            internal sealed partial class Cerfa1301RowTemplate
            {
                /// <summary>
                /// One Cerfa 1301 row, not editable.
                /// </summary>
                internal object LoadDataTemplate()
                {
                    var cerfa = new CerfaRenderer { IsEnabled = false };
                    cerfa.SetBinding(CerfaRenderer.CerfaProperty, new Binding("."));
                    return cerfa;
                }
            }

            /// <summary>
            /// The ticked boxes of the two check lists.
            /// </summary>
            internal sealed class NatureOfWorkItemTemplate
            {
                internal object[] parentValues;
                internal InterventionDetailPage root;

                internal object LoadDataTemplate() => CreateCheckItemTemplate().CreateContent();
            }

            internal sealed class ElementsItemTemplate
            {
                internal object[] parentValues;
                internal InterventionDetailPage root;

                internal object LoadDataTemplate() => CreateCheckItemTemplate().CreateContent();
            }
        }
    }
}
