/*
 * Builds CustomerDetailPage's address and intervention sections in code, each method returning a
 * view that the page's layout slots in. Every data binding here leaves out its source, so it
 * resolves against the page's view model through the inherited BindingContext: Client.Addresses,
 * the add and view commands, and the button texts. The two exceptions are the interventions header
 * arrows, which bind to the page's interventionView so they follow its Expanded state.
 * CreateInterventionItem builds one intervention row, and CreateRowLabel supplies its bound
 * 12-point labels. Header labels, separators, images, converters and the row templates come from
 * the page's other helpers.
 */
using Xamarin.Forms;
using Xamarin.Forms.Controls;

namespace Evrelor.Views.Customers
{
    /// <summary>
    /// The addresses and interventions sections, built in code from the fragments kept out of
    /// the build: the address table of .DialogNavigationVersion.cs's AddressTableTemplate (rows
    /// from .AddressRow.cs), the interventions header (.InterventionsHeaderFragment.xaml), the
    /// add-intervention button of the footer (.InterventionsFooterFragment.xaml) and the
    /// intervention row (.InterventionRowFragment.xaml). Their bindings resolve against the
    /// page's view model.
    /// </summary>
    public partial class CustomerDetailPage : ContentPage
    {
        /// <summary>
        /// A framed table of the customer's addresses (company, street, postal code, city; a
        /// tapped row runs ViewAddressCommand), then the add-address button.
        /// </summary>
        private View CreateAddressesView()
        {
            // Spacing 0 stacks the separator, the framed table and the button with no gaps between
            // them.
            var container = new StackLayout { Spacing = 0 };

            var topSeparator = new Separator
            {
                BackgroundColor = Color.FromHex("#CCCCCC"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            container.Children.Add(topSeparator);

            var frame = new Frame
            {
                Margin = new Thickness(8, 8, 8, 0),
                Padding = new Thickness(1),
                BorderColor = Color.Black,
                CornerRadius = 0,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            // Header, header line and repeater share this stack, so the frame draws one border
            // around all three.
            var content = new StackLayout { Spacing = 0 };

            // Four star columns, with the 1-unit separator columns between them, as in the rows.
            var header = new Grid
            {
                BackgroundColor = Color.FromHex("#3A66C5"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            // Even columns are star-sized and odd ones are 1 unit wide: columns 0, 2, 4 and 6 hold
            // company, street, postal code and city; columns 1, 3 and 5 hold the vertical
            // separators.
            for (var column = 0; column < 7; column++)
            {
                header.ColumnDefinitions.Add(new ColumnDefinition { Width = column % 2 == 0 ? GridLength.Star : new GridLength(1) });
            }
            header.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Each label goes to the even column that matches its place in the header, from 0 up
            // to 6.
            header.Children.Add(CreateHeaderLabel("label_text_societe"), 0, 0);
            header.Children.Add(CreateSeparator(Separator.SeparatorOrientation.Vertical), 1, 0);
            header.Children.Add(CreateHeaderLabel("label_text_street"), 2, 0);
            header.Children.Add(CreateSeparator(Separator.SeparatorOrientation.Vertical), 3, 0);
            header.Children.Add(CreateHeaderLabel("label_text_postal_code"), 4, 0);
            header.Children.Add(CreateSeparator(Separator.SeparatorOrientation.Vertical), 5, 0);
            header.Children.Add(CreateHeaderLabel("label_text_city"), 6, 0);
            content.Children.Add(header);

            var headerSeparator = CreateSeparator(Separator.SeparatorOrientation.Horizontal);
            // The horizontal separator under the header is stretched here to the full width of the
            // table.
            headerSeparator.HorizontalOptions = LayoutOptions.FillAndExpand;
            content.Children.Add(headerSeparator);

            var addresses = new RepeaterView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                ItemTemplate = CreateCustomerRowTemplate()
            };
            addresses.SetBinding(RepeaterView.ItemTappedCommandProperty, new Binding("ViewAddressCommand"));
            // The path goes through Client, so the table stays empty until the view model's Client
            // has an Addresses value to bind.
            addresses.SetBinding(RepeaterView.ItemsSourceProperty, new Binding("Client.Addresses"));
            content.Children.Add(addresses);

            frame.Content = content;
            container.Children.Add(frame);

            // Built after the frame, so the add-address button always sits below the table, with
            // margins of 20 on each side.
            var addAddressButton = new Button
            {
                Margin = new Thickness(20, 8, 20, 12),
                Padding = new Thickness(0),
                BackgroundColor = Color.FromHex("#233E77"),
                CornerRadius = 5,
                FontSize = 16,
                HeightRequest = 35,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            addAddressButton.SetBinding(Button.CommandProperty, new Binding("AddAddressCommand"));
            addAddressButton.SetBinding(Button.TextProperty, new Binding("ButtonTextAddAddress"));
            container.Children.Add(addAddressButton);

            return container;
        }

        /// <summary>
        /// The interventions caption with the arrows that follow interventionView.Expanded.
        /// </summary>
        private View CreateInterventionsHeaderView()
        {
            var header = new StackLayout();
            // Unlike a direct resource lookup, SetDynamicResource updates the background whenever
            // GrayBackgroundColor changes in the resources.
            header.SetDynamicResource(VisualElement.BackgroundColorProperty, "GrayBackgroundColor");

            var bar = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White
            };
            var caption = new Label
            {
                Margin = new Thickness(8, 0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontAttributes = FontAttributes.Bold,
                FontSize = 16
            };
            // The caption is the view model's LabelTextInterventions text, bound and not fixed.
            caption.SetBinding(Label.TextProperty, new Binding("LabelTextInterventions"));
            bar.Children.Add(caption);

            // IsEnabled false keeps the arrow from handling taps itself; both arrows here are
            // display only.
            var upButton = new ImageButton
            {
                Padding = new Thickness(5),
                IsEnabled = false,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                Source = GetImageResource("ic_up.png"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // source: interventionView binds to that field's ExpandableView as it is when this
            // method runs, so the field must be assigned before the header is built.
            upButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", source: interventionView));
            bar.Children.Add(upButton);

            var downButton = new ImageButton
            {
                Padding = new Thickness(5),
                IsEnabled = false,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                Source = GetImageResource("ic_down.png"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // The down arrow reads the same Expanded value through ReverseBoolConverter, found by
            // the page's FindConverter.
            downButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Expanded", converter: FindConverter("ReverseBoolConverter"), source: interventionView));
            bar.Children.Add(downButton);

            header.Children.Add(bar);
            return header;
        }

        /// <summary>
        /// The interventions table, then the add-intervention button.
        /// </summary>
        private View CreateInterventionsContentView()
        {
            var content = new StackLayout { Spacing = 0 };
            // The table view is added first, so the add-intervention button always sits below it.
            content.Children.Add(CreateInterventionsTemplate());

            var addInterventionButton = new Button
            {
                Margin = new Thickness(20, 15, 20, 12),
                Padding = new Thickness(0),
                BackgroundColor = Color.FromHex("#233E77"),
                HeightRequest = 35,
                CornerRadius = 5,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 16,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            addInterventionButton.SetBinding(Button.CommandProperty, new Binding("AddInterventionCommand"));
            addInterventionButton.SetBinding(Button.TextProperty, new Binding("ButtonTextAddIntervention"));
            // The button is always in the layout; the view model decides whether it is visible.
            addInterventionButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisibleButtonAddIntervention"));
            content.Children.Add(addInterventionButton);

            return content;
        }

        /// <summary>
        /// One intervention row: number, title and address on the left; done state and done date
        /// in the 80-unit column on the right.
        /// </summary>
        private object CreateInterventionItem()
        {
            // The converter is looked up once and shared by the three visibility bindings below.
            var hasData = FindConverter("HasDataConverter");
            var row = new StackLayout { Spacing = 0 };

            var grid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand };
            // Star, then 1 unit, then 80 units: the information text takes whatever width is left
            // after the separator and the done column.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var info = new StackLayout { Margin = new Thickness(8, 0, 0, 0), Spacing = 0 };
            var title = new StackLayout { Orientation = StackOrientation.Horizontal };
            // With the format #{0}, a Code of 42 displays as #42.
            var code = CreateRowLabel("Code", "#{0}");
            code.SetBinding(VisualElement.IsVisibleProperty, new Binding("Code", converter: hasData));
            title.Children.Add(code);
            var name = CreateRowLabel("Nom", null);
            name.SetBinding(VisualElement.IsVisibleProperty, new Binding("Nom", converter: hasData));
            title.Children.Add(name);
            info.Children.Add(title);
            var address = CreateRowLabel("Address.FullAddress", null);
            // Visibility follows the Address object through HasDataConverter, while the text shows
            // Address.FullAddress.
            address.SetBinding(VisualElement.IsVisibleProperty, new Binding("Address", converter: hasData));
            info.Children.Add(address);
            grid.Children.Add(info, 0, 0);

            // The vertical separator takes the 1-unit column between the information and the done
            // state.
            grid.Children.Add(CreateSeparator(Separator.SeparatorOrientation.Vertical), 1, 0);

            var done = new StackLayout { Spacing = 0 };
            var doneText = CreateRowLabel("IsDoneText", null);
            // Both done labels replace CreateRowLabel's #0D0D0D text color with black and are
            // centered within the 80-unit column.
            doneText.TextColor = Color.Black;
            doneText.HorizontalOptions = LayoutOptions.Center;
            doneText.VerticalOptions = LayoutOptions.Center;
            done.Children.Add(doneText);
            // The format shows DoneDateEnd as two-digit day, two-digit month and four-digit year,
            // separated by slashes.
            var doneDate = CreateRowLabel("DoneDateEnd", "{0:dd/MM/yyyy}");
            doneDate.TextColor = Color.Black;
            doneDate.HorizontalOptions = LayoutOptions.Center;
            doneDate.VerticalOptions = LayoutOptions.Center;
            done.Children.Add(doneDate);
            grid.Children.Add(done, 2, 0);

            row.Children.Add(grid);

            // Each row ends with its own full-width line, so consecutive rows are separated
            // without extra spacing.
            var bottomSeparator = CreateSeparator(Separator.SeparatorOrientation.Horizontal);
            bottomSeparator.HorizontalOptions = LayoutOptions.FillAndExpand;
            row.Children.Add(bottomSeparator);

            return row;
        }

        private static Label CreateRowLabel(string path, string format)
        {
            var label = new Label { FontSize = 12, TextColor = Color.FromHex("#0D0D0D") };
            // When format is null, the value is shown as the binding produces it, with no string
            // formatting.
            label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: format));
            return label;
        }
    }
}
