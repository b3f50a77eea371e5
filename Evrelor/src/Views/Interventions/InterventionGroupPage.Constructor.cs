/*
 * Loads the page's compiled XAML, then gives the client, contact and site panels their header and
 * content templates in code.
 */
using Xamarin.Forms;

using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InterventionGroupPage : ContentPage
    {
        public InterventionGroupPage()
        {
            // Must run first, because it creates the named panels that the lines below set.
            InitializeComponent();
            // The three panels' templates are methods of the page, which XAML cannot call.
            clientView.HeaderTemplate = ClientHeaderTemplate;
            // Each time content is created, the page calls LoadDataTemplate on this one
            // ClientTemplate instance.
            clientView.ContentTemplate = new DataTemplate(new ClientTemplate().LoadDataTemplate);
            contactView.HeaderTemplate = CreateContactHeaderTemplate();
            contactView.ContentTemplate = new DataTemplate(CreateContactView);
            siteView.HeaderTemplate = CreateSiteHeaderTemplate();
            siteView.ContentTemplate = CreateAddressDetailsTemplate();
        }
    }
}
