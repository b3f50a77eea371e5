/*
 * Handles a tap on one of the customer's phone or mobile labels and builds, in code, the address
 * table shown on the customer detail page. Contact_OnTapped first closes any open dialog through
 * the dialog navigation service, then picks a number by the tapped label's StyleId and hands a
 * tel: URI to the platform. AddressTableTemplate.LoadDataTemplate builds the table: a header row
 * of column titles, then a repeater whose rows come from Client.Addresses, then an add-address
 * button. Each row's template gets an ancestor array with this layout's own views in front of the
 * inherited parentValues.
 */
using System;
using Evrelor.Core;
using Evrelor.Localization;
using Plugin.Media;
using TinyMVVM.Dialogs.Navigation;
using TinyMVVM.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Customers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerDetailPage : ContentPage
    {
        /// <summary>
        /// Set again on every tap from the service locator rather than injected once.
        /// </summary>
        private DialogNavigationService _dialogNavigationService;

        public async void Contact_OnTapped(object sender, EventArgs e)
        {
            try
            {
                // The locator is asked for the IDialogNavigationService registration, and the
                // result is cast to the concrete class because IsDialogNavigation is read from it.
                _dialogNavigationService = (DialogNavigationService)INavigationSettings.ServiceLocator.GetService(typeof(IDialogNavigationService));
                if (this._dialogNavigationService.IsDialogNavigation)
                {
                    // Awaited so that an open dialog is closed before the dialer is launched.
                    await this._dialogNavigationService.GoBackAsync();
                }
                // Stays empty when the sender is not a Label or its StyleId matches no case, and
                // then no URI is opened.
                string phone = string.Empty;
                if (sender is Xamarin.Forms.Label)
                {
                    Xamarin.Forms.Label currentLabel = (Xamarin.Forms.Label)sender;
                    // StyleId names the source of the number: "phone" and "mobile" read the
                    // client, and the "client" variants read the first entry of Client.Contacts.
                    switch (currentLabel.StyleId)
                    {
                        case "phone":
                            // For example, a client Phone of "0612345678" gives "tel:0612345678".
                            phone = "tel:" + ViewModel.Client.Phone;
                            break;

                        case "clientPhone":

                            // Only the first contact is used. An exception from this index or from
                            // a null value ends in the catch below, and no call is placed.
                            phone = "tel:" + ViewModel.Client.Contacts[0].Phone;
                            break;

                        case "mobile":

                            phone = "tel:" + ViewModel.Client.Mobile;
                            break;

                        case "clientMobile":

                            phone = "tel:" + ViewModel.Client.Contacts[0].Mobile;
                            break;

                        default:
                            break;
                    }
                }
                // Any exception in this block, including one from the Uri constructor or OpenUri,
                // is caught and the tap does nothing.
                if (phone != string.Empty)
                {
                    System.Uri uri = new System.Uri(phone);
                    // The tel: scheme makes the platform offer to call the number rather than open
                    // a browser.
                    Xamarin.Forms.Device.OpenUri(uri);
                }
            }
            catch (Exception)
            {
            }
        }

        private sealed partial class AddressTableTemplate
        {
            internal object LoadDataTemplate()
            {
                // The outer stack holds three children in order: the top separator, the framed
                // table and the add-address button.
                var container = new StackLayout { Spacing = 0d };

                var topSeparator = new Xamarin.Forms.Controls.Separator();
                topSeparator.BackgroundColor = Color.FromHex("#CCCCCC");
                topSeparator.HorizontalOptions = LayoutOptions.FillAndExpand;
                topSeparator.SetValue(Xamarin.Forms.Controls.Separator.OrientationProperty, Xamarin.Forms.Controls.Separator.SeparatorOrientation.Horizontal);
                topSeparator.VerticalOptions = LayoutOptions.Start;
                container.Children.Add(topSeparator);

                var frame = new Frame
                {
                    Margin = new Thickness(8d, 8d, 8d, 0d),
                    Padding = new Thickness(1d),
                    BorderColor = Color.Black,
                    CornerRadius = 0f,
                    HasShadow = false,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };

                var frameContent = new StackLayout { Spacing = 0d };

                var header = new Grid
                {
                    BackgroundColor = Color.FromHex("#3A66C5"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) });
                // Star columns at even indices hold the four titles, and 1-unit columns at odd
                // indices hold vertical separators. For example, at a width of 401 the three
                // separators take 3 units and each title gets (401 − 3) / 4 = 99.5.
                header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d) });
                header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) });
                header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d) });
                header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) });
                header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d) });
                header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) });
                header.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                // This first title is fixed text. The other three are looked up by key through
                // TranslateHeader.
                header.Children.Add(CreateHeaderLabel(0, "Société"));
                header.Children.Add(CreateHeaderSeparator(1));
                header.Children.Add(CreateHeaderLabel(2, TranslateHeader("label_text_street")));
                header.Children.Add(CreateHeaderSeparator(3));
                header.Children.Add(CreateHeaderLabel(4, TranslateHeader("label_text_postal_code")));
                header.Children.Add(CreateHeaderSeparator(5));
                header.Children.Add(CreateHeaderLabel(6, TranslateHeader("label_text_city")));
                frameContent.Children.Add(header);

                var headerSeparator = new Xamarin.Forms.Controls.Separator();
                headerSeparator.BackgroundColor = Color.Black;
                headerSeparator.HorizontalOptions = LayoutOptions.FillAndExpand;
                headerSeparator.SetValue(Xamarin.Forms.Controls.Separator.OrientationProperty, Xamarin.Forms.Controls.Separator.SeparatorOrientation.Horizontal);
                headerSeparator.VerticalOptions = LayoutOptions.StartAndExpand;
                frameContent.Children.Add(headerSeparator);

                var addresses = new Xamarin.Forms.Controls.RepeaterView();
                addresses.HorizontalOptions = LayoutOptions.FillAndExpand;
                // Both bindings resolve against the inherited BindingContext: row taps run
                // ViewAddressCommand, and the rows come from Client.Addresses.
                addresses.SetBinding(Xamarin.Forms.Controls.RepeaterView.ItemTappedCommandProperty, new Binding("ViewAddressCommand"));
                addresses.SetBinding(Xamarin.Forms.Controls.RepeaterView.ItemsSourceProperty, new Binding("Client.Addresses"));
                addresses.VerticalOptions = LayoutOptions.StartAndExpand;

                var addressTemplate = new DataTemplate();
                // Five slots in front hold this layout's views, innermost first: template,
                // repeater, frame content, frame, container. The inherited parentValues follow
                // from index 5.
                var templateParents = new object[parentValues.Length + 5];
                Array.Copy(parentValues, 0, templateParents, 5, parentValues.Length);
                templateParents[0] = addressTemplate;
                templateParents[1] = addresses;
                templateParents[2] = frameContent;
                templateParents[3] = frame;
                templateParents[4] = container;
                var addressLoader = new mf();
                addressLoader.parentValues = templateParents;
                addressLoader.root = root;
                ((IDataTemplate)addressTemplate).LoadTemplate = addressLoader.LoadDataTemplate;
                // The template is attached before the repeater is added to the tree, so the
                // repeater has its template by the time it joins the layout.
                addresses.SetValue(Xamarin.Forms.Controls.RepeaterView.ItemTemplateProperty, addressTemplate);
                frameContent.Children.Add(addresses);

                frame.Content = frameContent;
                container.Children.Add(frame);

                var addAddressButton = new Button
                {
                    Margin = new Thickness(20d, 8d, 20d, 12d),
                    Padding = new Thickness(0d),
                    BackgroundColor = Color.FromHex("#233E77"),
                    CornerRadius = 5,
                    FontAttributes = FontAttributes.None,
                    FontSize = 16d,
                    HeightRequest = 35d,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                // The button's command and its caption are both bound, so the caption text comes
                // from the binding context and not from this code.
                addAddressButton.SetBinding(Button.CommandProperty, new Binding("AddAddressCommand"));
                addAddressButton.SetBinding(Button.TextProperty, new Binding("ButtonTextAddAddress"));
                container.Children.Add(addAddressButton);

                return container;
            }

            /// <summary>
            /// Places the title in the single header row at the given column, centred, in white on
            /// the blue header.
            /// </summary>
            private static Label CreateHeaderLabel(int column, string text)
            {
                var label = new Label
                {
                    FontSize = 14d,
                    HorizontalOptions = LayoutOptions.Center,
                    Text = text,
                    TextColor = Color.White
                };
                Grid.SetRow(label, 0);
                Grid.SetColumn(label, column);
                return label;
            }

            /// <summary>
            /// A vertical separator that fills one of the 1-unit header columns.
            /// </summary>
            private static Xamarin.Forms.Controls.Separator CreateHeaderSeparator(int column)
            {
                var separator = new Xamarin.Forms.Controls.Separator();
                Grid.SetRow(separator, 0);
                Grid.SetColumn(separator, column);
                separator.BackgroundColor = Color.Black;
                separator.SetValue(Xamarin.Forms.Controls.Separator.OrientationProperty, Xamarin.Forms.Controls.Separator.SeparatorOrientation.Vertical);
                return separator;
            }

            private static string TranslateHeader(string key)
            {
                var translation = new Xamarin.Forms.Extensions.TranslateExtension();
                translation.SetValue(Xamarin.Forms.Extensions.TranslateExtension.KeyProperty, key);
                // ProvideValue is called with no service provider, and its result is cast to
                // string, so the extension must return a string or null for the given key.
                return (string)((IMarkupExtension)translation).ProvideValue(null);
            }
        }
    }
}
