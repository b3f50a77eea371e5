/*
 * Builds the customer detail page: after loading the XAML, it drops toolbar items marked not
 * visible and gives the address and both intervention sections templates built in code.
 */
using Evrelor.Helpers;
using Evrelor.Services;
using Evrelor.ViewModels;
using Evrelor.Views.Interventions;
using TinyMvvm;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Customers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerDetailPage : ContentPage
    {
        public CustomerDetailPage()
        {
            InitializeComponent();

            // Hidden items are collected first and removed in a second loop, because removing from
            // ToolbarItems while enumerating it would throw; any item that is not a
            // HideableToolbarItem makes the cast throw.
            var templist = new System.Collections.Generic.List<ToolbarItem>();

            foreach (var item in ToolbarItems)
                if (!((HideableToolbarItem)item).IsVisible)
                    templist.Add(item);

            foreach (var item in templist)
                if (!((HideableToolbarItem)item).IsVisible)
                    ToolbarItems.Remove(item);

            // The sections' templates are methods of the page, which XAML cannot call; the
            // XAML's own headers are copies of the contact block.
            addressView.HeaderTemplate = AddressHeaderTemplate;
            // These assignments must follow InitializeComponent, which sets the named section
            // fields.
            addressView.ContentTemplate = new DataTemplate(CreateAddressesView);
            interventionView.HeaderTemplate = new DataTemplate(CreateInterventionsHeaderView);
            interventionView.ContentTemplate = new DataTemplate(CreateInterventionsContentView);
            messInterventionView.HeaderTemplate = CreateMesInterventionsHeaderTemplate();
            // The lambda defers the call, so each content instance is built fresh for the
            // "ListMesIntervention" key.
            messInterventionView.ContentTemplate = new DataTemplate(() => CreateInterventionsTemplate("ListMesIntervention"));
        }
    }
}
