/*
 * Holds an array of parent values together with a reference to the owning page, nested inside the
 * page's item binding scope.
 */
namespace Evrelor.Views.Interventions
{  
    public partial class NewInterventionPage : Xamarin.Forms.Controls.ExtendContentPage
    {
        private sealed partial class ItemBindingScope
        {
            internal sealed partial class ParentValuesScope
            {
                internal object[] parentValues;
                internal NewInterventionPage root;

                /// <summary>
                /// The constructor sets nothing, so both fields stay null until assigned.
                /// </summary>
                public ParentValuesScope()
                {
                }
            }
        }
    }
}
