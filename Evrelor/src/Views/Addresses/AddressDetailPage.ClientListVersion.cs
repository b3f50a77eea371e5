/*
 * Shows the address details for the client passed to the constructor. The page binds its title to
 * the view model's Title, gives the view model the page and the client, then asks it to load the
 * address data. It also builds a template: a horizontal separator above a repeater that lists the
 * view model's ListClient items, each built by CreateClientItemTemplate.
 */
using Xamarin.Forms;
using Evrelor.ViewModels.Addresses;
using Evrelor.Helpers;
using TinyMvvm;
using Xamarin.Forms.Controls;
using Evrelor.Models;

namespace Evrelor.Views.Addresses
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class AddressDetailPage : ContentPage
    {
        public AddressDetailPage(Client list)
        {
            InitializeComponent();
            this.SetBinding(TinyMvvm.ViewModel.ContentPageTinyViewModel.TitleProperty, new Binding("Title") { Source = ViewModel });
            // Both assignments come before PopulateAddressInfo, so that call already has the page
            // and the selected client.
            ViewModel.PageInstance = this;
            ViewModel.selectedClient = list;
            ViewModel.PopulateAddressInfo();
        }

        // Template: a divider line followed by the repeated list of clients.
        object CreateClientListTemplate()
        {
            // Zero spacing keeps the separator flush against the list below it.
            var layout = new StackLayout { Spacing = 0 };

            var separator = new Separator
            {
                BackgroundColor = new Color(0.8, 0.8, 0.8, 1),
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
            // The binding has no Source, so it resolves ListClient against the layout's inherited
            // BindingContext.
            repeater.SetBinding(RepeaterView.ItemsSourceProperty, new Binding("ListClient"));
            repeater.SetValue(RepeaterView.ItemTemplateProperty, new DataTemplate(CreateClientItemTemplate));
            layout.Children.Add(repeater);

            return layout;
        }
    }
}
