/*
 * Builds AddressDetailPage's two collapsible sections in code: a customer section and an
 * interventions section, each made of a header template and a content template. The header
 * templates share SectionHeader, which binds its arrows to one of the page's ExpandableView
 * fields, clientView or interventionView. The content templates bind to the page's view model
 * through ListClient, ListIntervention and the intervention commands. Line and Arrow are shared
 * builders for separators and image buttons. Each template class keeps a root page and a
 * parentValues array, and its LoadDataTemplate returns a freshly built view tree on every call.
 */
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;

namespace Evrelor.Views.Addresses
{
    /// <summary>
    /// What AddressDetailPage's XAML would have generated and its pieces call: the named views that
    /// InitializeComponent (AddressDetailPage.Layout.cs) sets, and the four section templates it
    /// loads. Their content comes from the pieces kept out of the build: the customer header of
    /// .ExpandableClientVersion.cs, the customer list of .ClientListVersion.cs (its rows are
    /// .ClientRow.cs's ClientListTemplate.ClientRowTemplate), the interventions header of
    /// AddressDetailPage.xaml and the interventions table of .InterventionsTableFragment.xaml (its
    /// rows are .InterventionRow.cs's LoadDataTemplate).
    /// </summary>
    public partial class AddressDetailPage : ContentPage
    {
        AddressDetailPage @this;
        /// <summary>
        /// Bindings use these ExpandableView instances as their source; SectionHeader reads the
        /// field at the moment a header template loads, so the arrows follow whichever instance the
        /// field holds then.
        /// </summary>
        ExpandableView clientView;
        ExpandableView interventionView;

        private sealed partial class ClientListTemplate
        {
            internal sealed partial class ClientRowTemplate
            {
                /// <summary>
                /// The content template hands its own array to the row template by reference, so
                /// both share one array and never get a copy.
                /// </summary>
                internal object[] parentValues;
            }
        }

        /// <summary>
        /// The customer section's title with the up or down arrow of clientView.
        /// </summary>
        sealed class ClientHeaderTemplate
        {
            internal AddressDetailPage root;
            internal object[] parentValues;

            /// <summary>
            /// root must be set before this runs, because root.clientView is dereferenced here.
            /// </summary>
            internal object LoadDataTemplate()
            {
                return SectionHeader("TitleClient", root.clientView);
            }
        }

        /// <summary>
        /// A line, then one row per customer of ListClient.
        /// </summary>
        sealed class ClientContentTemplate
        {
            internal AddressDetailPage root;
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                var layout = new StackLayout { Spacing = 0 };
                // Color components run from 0 to 1, so 0.8 is 204 of 255, which is 0xCC; this gray
                // is the same #CCCCCC used above the interventions table.
                layout.Children.Add(Line(new Color(0.8, 0.8, 0.8, 1), LayoutOptions.Start));

                var repeater = new RepeaterView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                // The binding has no source, so ListClient resolves against whatever
                // BindingContext the section inherits.
                repeater.SetBinding(RepeaterView.ItemsSourceProperty, new Binding("ListClient"));
                var row = new ClientListTemplate.ClientRowTemplate { parentValues = parentValues };
                // A DataTemplate built from a Func calls row.LoadDataTemplate once for each item,
                // so every customer gets its own views.
                repeater.SetValue(RepeaterView.ItemTemplateProperty, new DataTemplate(row.LoadDataTemplate));
                layout.Children.Add(repeater);
                return layout;
            }
        }

        /// <summary>
        /// The interventions section's title with the up or down arrow of interventionView.
        /// </summary>
        sealed class InterventionHeaderTemplate
        {
            internal AddressDetailPage root;
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                return SectionHeader("LabelTextInterventions", root.interventionView);
            }
        }

        /// <summary>
        /// The add-intervention button, then a framed table: an "informations | done" header and
        /// one row per intervention of ListIntervention; a tapped row runs ViewInterventionCommand.
        /// </summary>
        sealed class InterventionContentTemplate
        {
            internal AddressDetailPage root;
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                var layout = new StackLayout { Spacing = 0 };
                layout.Children.Add(Line(Color.FromHex("#CCCCCC"), LayoutOptions.Start));

                // Both resources are read once, when the template loads, so a later change to
                // MenuColor or NavigationPrimary does not reach views already built.
                var addButton = new Button
                {
                    BackgroundColor = (Color)Application.Current.Resources["MenuColor"],
                    Margin = new Thickness(16, 10, 16, 0),
                    Padding = new Thickness(0),
                    CornerRadius = 5,
                    FontSize = 14,
                    FontAttributes = FontAttributes.Bold,
                    HeightRequest = 40,
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                addButton.SetBinding(Button.CommandProperty, new Binding("AddInterventionCommand"));
                addButton.SetBinding(Button.TextProperty, new Binding("ButtonTextAddIntervention"));
                // The button's visibility comes entirely from the view model; the layout always
                // contains it.
                addButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisibleButtonAddIntervention"));
                layout.Children.Add(addButton);

                var table = new StackLayout { Spacing = 0 };
                var header = new Grid
                {
                    BackgroundColor = (Color)Application.Current.Resources["NavigationPrimary"],
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                // The header has three columns: a star column for the information text, a 1-unit
                // column holding the vertical line, and an 80-unit column for the done column.
                header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1) });
                header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
                header.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // Grid.Children.Add(view, column, row) places each view; the line sits in column
                // 1, between the two labels.
                header.Children.Add(HeaderLabel("label_text_infomations"), 0, 0);
                var columnLine = new Separator { BackgroundColor = Color.Black };
                columnLine.SetValue(Separator.OrientationProperty, Separator.SeparatorOrientation.Vertical);
                header.Children.Add(columnLine, 1, 0);
                header.Children.Add(HeaderLabel("label_text_done"), 2, 0);
                table.Children.Add(header);
                table.Children.Add(Line(Color.Black, LayoutOptions.StartAndExpand));

                var repeater = new RepeaterView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                // A tap on a row runs ViewInterventionCommand from the inherited binding context.
                repeater.SetBinding(RepeaterView.ItemTappedCommandProperty, new Binding("ViewInterventionCommand"));
                repeater.SetBinding(RepeaterView.ItemsSourceProperty, new Binding("ListIntervention"));
                // The row template is the page's own LoadDataTemplate method, called once for each
                // intervention.
                repeater.SetValue(RepeaterView.ItemTemplateProperty, new DataTemplate(root.LoadDataTemplate));
                table.Children.Add(repeater);

                // With a padding of 1, the table sits one unit inside the black border.
                layout.Children.Add(new Frame
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(8, 12, 8, 12),
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Padding = new Thickness(1),
                    BorderColor = Color.Black,
                    CornerRadius = 0,
                    HasShadow = false,
                    Content = table
                });
                return layout;
            }

            /// <summary>
            /// The key is translated once, at build time, so the header does not follow a language
            /// change made afterwards.
            /// </summary>
            static Label HeaderLabel(string key)
            {
                return new Label
                {
                    Text = TranslateExtension.GetValue(key),
                    Margin = new Thickness(5),
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.Center,
                    TextColor = Color.White
                };
            }
        }

        /// <summary>
        /// A section's bold title bound to titlePath, and the up arrow while the section is
        /// expanded, the down arrow while it is not; the arrows are disabled so taps reach the
        /// header, which toggles the section.
        /// </summary>
        static View SectionHeader(string titlePath, ExpandableView section)
        {
            var header = new StackLayout
            {
                BackgroundColor = Color.White,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center
            };

            var title = new Label
            {
                Margin = new Thickness(8, 0, 8, 0),
                FontAttributes = FontAttributes.Bold,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // The title binds by path against the inherited BindingContext, so titlePath names a
            // view model property and not literal text.
            title.SetBinding(Label.TextProperty, titlePath);
            header.Children.Add(title);

            var up = Arrow("ic_up.png");
            // source: section makes the arrow watch the ExpandableView itself and not the view
            // model, so the arrow changes when the section opens or closes.
            up.SetBinding(IsVisibleProperty, new Binding("Expanded", source: section));
            header.Children.Add(up);

            var down = Arrow("ic_down.png");
            // The converter comes from application resources; the cast needs the
            // ReverseBoolConverter entry to be an IValueConverter.
            down.SetBinding(IsVisibleProperty, new Binding("Expanded", converter: (IValueConverter)Application.Current.Resources["ReverseBoolConverter"], source: section));
            header.Children.Add(down);

            return header;
        }

        static ImageButton Arrow(string image)
        {
            // ProvideValue is called directly with no service provider, so the image is resolved
            // when the arrow is built.
            var extension = new ImageResourceExtension { Key = image };
            return new ImageButton
            {
                Padding = new Thickness(5),
                IsEnabled = false,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                Source = (ImageSource)extension.ProvideValue(null),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
        }

        static Separator Line(Color color, LayoutOptions vertical)
        {
            var line = new Separator
            {
                BackgroundColor = color,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = vertical
            };
            // The orientation is set explicitly on every line this helper returns; vertical
            // selects only its placement inside the parent.
            line.SetValue(Separator.OrientationProperty, Separator.SeparatorOrientation.Horizontal);
            return line;
        }
    }
}
