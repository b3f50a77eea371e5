/*
 * Builds the equipment detail page. After the XAML loads, the constructor attaches a template to
 * each section view. Some templates come from helper template objects that are handed the page,
 * and others are built in code here. The unite links section shows a separator above a bindable
 * stack filled from Equipment.UniteLinks, and each link becomes a three-column grid of title,
 * colon and value. Resources such as converters are looked up on the page first, then on the
 * application.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Controls;
using Evrelor.ViewModels.Equipments;
using Evrelor.Views.Interventions;
using Evrelor.ViewModels;
namespace Evrelor.Views.Equipments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EquipmentDetailPage : ContentPage
    {
        /// <summary>
        /// Loads the XAML, then gives each section the templates its pieces build (XAML cannot
        /// call them).
        /// </summary>
        public EquipmentDetailPage()
        {
            // This must run first: it creates the named views (clientView, addressView and the
            // rest), which are still null before it runs, so the assignments below would throw.
            InitializeComponent();
            clientView.ContentTemplate = new DataTemplate(CreateClientTemplate);
            // Each helper gets the page through root or parentValues before its LoadDataTemplate
            // method is passed as the factory that builds each instance.
            addressView.HeaderTemplate = new DataTemplate(new AddressHeaderTemplate { root = this }.LoadDataTemplate);
            addressView.ContentTemplate = new DataTemplate(new AddressDataTemplate { parentValues = new object[] { this } }.LoadDataTemplate);
            gameView.HeaderTemplate = new DataTemplate(new RangesHeaderTemplate { root = this }.LoadDataTemplate);
            // The unites header and content are built by methods of this class rather than by
            // helper objects.
            unitesView.HeaderTemplate = CreateFurtherInformationsHeaderTemplate();
            unitesView.ContentTemplate = CreateUniteLinksTemplate();
            mediaView.ItemTemplate = new DataTemplate(new MediaTemplate { parentValues = new object[] { this } }.LoadDataTemplate);
        }

        private DataTemplate CreateUniteLinksTemplate()
        {
            // The factory runs each time the template is instantiated, so every instance gets its
            // own container, separator and list.
            return new DataTemplate(() =>
            {
                var container = new StackLayout { Spacing = 0 };

                var separator = new Separator
                {
                    BackgroundColor = new Color(0.8, 0.8, 0.8),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start
                };
                separator.SetValue(Separator.OrientationProperty, Separator.SeparatorOrientation.Horizontal);
                container.Children.Add(separator);

                var listview = new ExtendedStackLayout
                {
                    StyleId = "listview",
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                listview.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(8));
                // The path is resolved against the inherited BindingContext. Each element of
                // UniteLinks becomes the BindingContext of one item built from
                // CreateUniteLinkItemTemplate.
                listview.SetBinding(ExtendedStackLayout.ItemsSourceProperty, "Equipment.UniteLinks");
                listview.SetValue(StackLayout.SpacingProperty, 0d);
                // A fresh item template object is created every time this content template is
                // instantiated.
                listview.SetValue(ExtendedStackLayout.ItemTemplateProperty, CreateUniteLinkItemTemplate());
                container.Children.Add(listview);

                return container;
            });
        }

        private DataTemplate CreateUniteLinkItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowSpacing = 0,
                    Margin = new Thickness(0, 0, 0, 5)
                };
                // The whole row is hidden according to HasDataConverter applied to UniteDisplay.
                // If the key is found in neither dictionary, the binding gets a null converter.
                grid.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("UniteDisplay", converter: FindResource("HasDataConverter") as IValueConverter));
                // The star weights 44, 1 and 55 split the width in proportion. For example, 300
                // units give columns of 132, 3 and 165.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(44, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(55, GridUnitType.Star) });

                var titleLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
                Grid.SetRow(titleLayout, 0);
                Grid.SetColumn(titleLayout, 0);

                var treeMarker = new BoxView
                {
                    BackgroundColor = Color.LightGray,
                    WidthRequest = 2
                };
                // A thin gray bar whose margin comes from MarginChil. It is shown only when
                // UniteHasParent is true, which marks child links.
                treeMarker.SetBinding(View.MarginProperty, "MarginChil");
                treeMarker.SetBinding(VisualElement.IsVisibleProperty, "UniteHasParent");
                titleLayout.Children.Add(treeMarker);

                var titleLabel = new Label
                {
                    FontSize = 16,
                    TextColor = Color.Black,
                    FontAttributes = FontAttributes.Bold
                };
                titleLabel.SetBinding(Label.TextProperty, "UniteTitle");
                titleLayout.Children.Add(titleLabel);
                grid.Children.Add(titleLayout);

                var colonLabel = new Label
                {
                    FontSize = 16,
                    Text = ":",
                    TextColor = Color.Black,
                    Margin = new Thickness(0, 0, 0, 0)
                };
                Grid.SetRow(colonLabel, 0);
                Grid.SetColumn(colonLabel, 1);
                grid.Children.Add(colonLabel);

                var valueRenderer = new TableOrTextRenderer();
                Grid.SetRow(valueRenderer, 0);
                Grid.SetColumn(valueRenderer, 2);
                // The "." path passes the whole unite link item to the renderer, not a single
                // property.
                valueRenderer.SetBinding(TableOrTextRenderer.UniteLinkProperty, ".");
                grid.Children.Add(valueRenderer);

                return grid;
            });
        }

        /// <summary>
        /// Checks the page's own Resources first, so a page entry shadows an application entry with
        /// the same key. Returns null when neither dictionary has the key.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
