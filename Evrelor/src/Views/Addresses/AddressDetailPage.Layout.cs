/*
 * Builds the address detail page's view tree in code: an edit toolbar item, then a vertical scroll
 * view holding three bordered frames. The first frame lists address fields and a map button. The
 * other two hold expandable client and intervention sections, whose header and content templates
 * come from loader objects. Values bind to the page's binding context, and most captions are
 * fetched through the translate extension.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Addresses
{
    public partial class AddressDetailPage : ContentPage
    {
        /// <summary>
        /// Each loader gets the template, its expandable view, the frame, the stack, the scroll
        /// view and the page, before that template is set on the view.
        /// </summary>
        void InitializeComponent() {
            @this = this;
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            SetBinding(TitleProperty, new Binding("Title"));

            var editItem = new HideableToolbarItem();
            editItem.SetBinding(MenuItem.CommandProperty, new Binding("BindingContext.EditAddressCommand", source: this));
            editItem.SetBinding(HideableToolbarItem.IsVisibleProperty, new Binding("AllowCreateEditClient"));
            editItem.SetValue(MenuItem.IconProperty, new FileImageSource { File = "ic_edit_white.png" });
            ToolbarItems.Add(editItem);

            var scrollView = new ExtendedcrollView {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = ScrollOrientation.Vertical,
                VerticalOptions = LayoutOptions.StartAndExpand,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never
            };
            scrollView.SetBinding(ExtendedcrollView.LoadMoreScrolledBottomCommandProperty, new Binding("LoadMoreScrolledBottomCommand"));

            var content = new StackLayout { Spacing = 0, VerticalOptions = LayoutOptions.StartAndExpand };

            var addressFrame = CreateFrame(new Thickness(8, 8, 8, 12));
            var addressLayout = new StackLayout { Margin = new Thickness(8, 8, 8, 8), Spacing = 5 };

            var addressTitle = new Label {
                FontAttributes = FontAttributes.Bold,
                FontSize = 15,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            addressTitle.SetBinding(Label.TextProperty, new Binding("LabelAddress"));
            addressLayout.Children.Add(addressTitle);

            addressLayout.Children.Add(CreateDetailLabel(new Span { Text = TranslateKey("label_text_street") }, "Address.Adresse"));
            addressLayout.Children.Add(CreateDetailLabel(new Span { Text = TranslateKey("label_text_postal_code") }, "Address.CodePostal"));
            addressLayout.Children.Add(CreateDetailLabel(new Span { Text = TranslateKey("label_text_city") }, "Address.Ville"));
            addressLayout.Children.Add(CreateDetailLabel(new Span { Text = TranslateKey("entry_hint_code_building") }, "Address.Instructions"));

            var companySpan = new Span();
            companySpan.SetBinding(Span.TextProperty, new Binding("AddressSocieteName"));
            addressLayout.Children.Add(CreateDetailLabel(companySpan, "Address.Societe"));

            addressLayout.Children.Add(CreateDetailLabel(new Span { Text = TranslateKey("label_text_email") }, "Address.Email"));
            addressLayout.Children.Add(CreateDetailLabel(new Span { Text = TranslateKey("label_text_phone") }, "Address.Phone"));
            addressLayout.Children.Add(CreateDetailLabel(new Span { Text = TranslateKey("label_text_longitude") }, "Address.Longitude"));
            addressLayout.Children.Add(CreateDetailLabel(new Span { Text = TranslateKey("label_text_latitude") }, "Address.Latitude"));

            var openMapButton = new Button {
                Padding = new Thickness(10, 0, 10, 0),
                BackgroundColor = (Color)Application.Current.Resources["MenuColor"],
                CornerRadius = 5,
                FontAttributes = FontAttributes.None,
                FontSize = 16,
                HeightRequest = 35,
                HorizontalOptions = LayoutOptions.Start,
                Text = TranslateKey("button_text_open_map"),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            openMapButton.SetBinding(Button.CommandProperty, new Binding("OpenMapCommand"));
            openMapButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Address.IsLocationSet"));
            addressLayout.Children.Add(openMapButton);

            addressFrame.Content = addressLayout;
            content.Children.Add(addressFrame);

            var clientFrame = CreateFrame(new Thickness(8, 0, 8, 12));
            clientView = CreateExpandableView();
            var clientHeaderLoader = new ClientHeaderTemplate { root = this };
            var clientHeaderTemplate = new DataTemplate(clientHeaderLoader.LoadDataTemplate);
            clientHeaderLoader.parentValues = new object[] { clientHeaderTemplate, clientView, clientFrame, content, scrollView, this };
            clientView.SetValue(ExpandableView.HeaderTemplateProperty, clientHeaderTemplate);
            var clientContentLoader = new ClientContentTemplate { root = this };
            var clientContentTemplate = new DataTemplate(clientContentLoader.LoadDataTemplate);
            clientContentLoader.parentValues = new object[] { clientContentTemplate, clientView, clientFrame, content, scrollView, this };
            clientView.SetValue(ExpandableView.ContentTemplateProperty, clientContentTemplate);
            clientFrame.Content = clientView;
            content.Children.Add(clientFrame);

            var interventionFrame = CreateFrame(new Thickness(8, 0, 8, 12));
            interventionView = CreateExpandableView();
            var interventionHeaderLoader = new InterventionHeaderTemplate { root = this };
            var interventionHeaderTemplate = new DataTemplate(interventionHeaderLoader.LoadDataTemplate);
            interventionHeaderLoader.parentValues = new object[] { interventionHeaderTemplate, interventionView, interventionFrame, content, scrollView, this };
            interventionView.SetValue(ExpandableView.HeaderTemplateProperty, interventionHeaderTemplate);
            var interventionContentLoader = new InterventionContentTemplate { root = this };
            var interventionContentTemplate = new DataTemplate(interventionContentLoader.LoadDataTemplate);
            interventionContentLoader.parentValues = new object[] { interventionContentTemplate, interventionView, interventionFrame, content, scrollView, this };
            interventionView.SetValue(ExpandableView.ContentTemplateProperty, interventionContentTemplate);
            interventionFrame.Content = interventionView;
            content.Children.Add(interventionFrame);

            scrollView.Content = content;
            Content = scrollView;
        }

        Frame CreateFrame(Thickness margin) {
            return new Frame {
                Margin = margin,
                Padding = new Thickness(1),
                BorderColor = new Color(0.8, 0.8, 0.8, 1),
                CornerRadius = 4,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
        }

        ExpandableView CreateExpandableView() {
            var view = new ExpandableView();
            view.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(0));
            view.SetValue(Frame.BorderColorProperty, Color.Transparent);
            view.SetValue(Frame.CornerRadiusProperty, 0f);
            // Both sections start expanded.
            view.SetValue(ExpandableView.ExpandedProperty, true);
            view.SetValue(Frame.HasShadowProperty, false);
            view.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
            view.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
            return view;
        }

        Label CreateDetailLabel(Span captionSpan, string valuePath) {
            var label = new Label {
                FontSize = 13,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            captionSpan.FontAttributes = FontAttributes.Bold;
            var valueSpan = new Span();
            // The value span appends ": {0}" to the bound value, so a bold caption followed by
            // this span reads "Caption: value".
            valueSpan.SetBinding(Span.TextProperty, new Binding(valuePath, stringFormat: ": {0}"));
            var formattedText = new FormattedString();
            formattedText.Spans.Add(captionSpan);
            formattedText.Spans.Add(valueSpan);
            label.FormattedText = formattedText;
            return label;
        }

        string TranslateKey(string key) {
            var extension = new TranslateExtension();
            extension.SetValue(TranslateExtension.KeyProperty, key);
            // The key is set first because ProvideValue reads it, and no service provider is
            // passed.
            return (string)((IMarkupExtension)extension).ProvideValue(null);
        }
    }
}
