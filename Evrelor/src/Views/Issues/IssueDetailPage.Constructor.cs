/*
 * Builds the issue detail page. After the XAML loads, the constructor sets iOS presentation
 * options and assigns the header, content and item templates of the named sections and lists in
 * code. The further-information section gets two views built here: a header whose two arrow images
 * swap visibility with the section's Expanded state, and a body that lists the issue's UniteLinks
 * through LoadUniteTemplate.
 */
using Evrelor.Services;
using Evrelor.ViewModels.Issues;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Issues
{
    public partial class IssueDetailPage : ContentPage
    {
        public IssueDetailPage()
        {
            // Must run first: it creates the named elements such as clientView and addressView,
            // which are still null before this call.
            InitializeComponent();
            // These platform settings only take effect when the app runs on iOS.
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetModalPresentationStyle(UIModalPresentationStyle.FullScreen);

            // The sections' templates are methods of the page, which XAML cannot call.
            clientView.HeaderTemplate = CreateClientHeaderTemplate();
            addressView.HeaderTemplate = CreateAddressHeaderTemplate();
            // The address template receives both the section and the page through parentValues,
            // and its LoadDataTemplate method serves as the factory.
            addressView.ContentTemplate = new DataTemplate(new AddressTemplate { parentValues = new object[] { addressView, this } }.LoadDataTemplate);
            equipmentsView.HeaderTemplate = CreateEquipmentsHeaderTemplate();
            equipmentsView.ContentTemplate = CreateEquipmentsContentTemplate();
            unitesView.HeaderTemplate = new DataTemplate(LoadFurtherInformationsHeader);
            unitesView.ContentTemplate = new DataTemplate(LoadUniteLinksList);
            repliesList.ItemTemplate = CreateMessageItemTemplate();
            mediaList.ItemTemplate = CreateMediaItemTemplate();
        }

        private View LoadFurtherInformationsHeader()
        {
            var header = new StackLayout
            {
                BackgroundColor = Color.FromRgb(58, 102, 197),
                HeightRequest = 25d,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center
            };

            var translate = new TranslateExtension();
            // The key is passed exactly as the resource defines it.
            translate.SetValue(TranslateExtension.KeyProperty, "label_text_further_infomations");

            header.Children.Add(new Label
            {
                FontSize = 12d,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = (string)((IMarkupExtension)translate).ProvideValue(null),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand
            });

            // Looks up the page's unitesView by name, so both arrows track that section's Expanded
            // value.
            var unitesSource = FindByName("unitesView");

            var arrowUp = new Image
            {
                HorizontalOptions = LayoutOptions.End,
                Source = "ic_arrow_drop_up_white",
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // The up arrow shows while Expanded is true.
            arrowUp.SetBinding(Image.IsVisibleProperty, new Binding("Expanded", source: unitesSource));
            header.Children.Add(arrowUp);

            var arrowDown = new Image
            {
                HorizontalOptions = LayoutOptions.End,
                Source = "ic_arrow_drop_down_white",
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // The down arrow binds the same Expanded property, but through the converter
            // registered under "ReverseBoolConverter".
            arrowDown.SetBinding(Image.IsVisibleProperty, new Binding("Expanded", converter: FindConverter("ReverseBoolConverter"), source: unitesSource));
            header.Children.Add(arrowDown);

            return header;
        }

        private View LoadUniteLinksList()
        {
            var listview = new ExtendedStackLayout
            {
                StyleId = "listview",
                Padding = new Thickness(5d),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Spacing = 0d
            };
            // The binding has no explicit source, so Issue.UniteLinks is resolved against the
            // inherited BindingContext.
            listview.SetBinding(ExtendedStackLayout.ItemsSourceProperty, new Binding("Issue.UniteLinks"));
            // Each link is rendered by LoadUniteTemplate.
            listview.SetValue(ExtendedStackLayout.ItemTemplateProperty, new DataTemplate(LoadUniteTemplate));
            return listview;
        }
    }
}
