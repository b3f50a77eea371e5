/*
 * Builds, in code rather than XAML, the media section of the new-intervention page: a row of
 * tappable action frames for camera, gallery and signature, above a horizontal strip of the
 * intervention's media links. CreateMediaSectionView assembles the layout tree and calls
 * CreateMediaActionButton once per action. Every path binding resolves against the BindingContext
 * that the returned view inherits from the page, so visibility, commands and the media list come
 * from that context. Each button's enabled state, by contrast, is fixed from an application
 * setting at the moment the view is built.
 */
using Evrelor.ViewModels;
using Syncfusion.SfImageEditor.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    public partial class NewInterventionPage : Xamarin.Forms.Controls.ExtendContentPage
    {        
        /// <summary>
        /// The white root layout wraps an inner layout holding the action row, then the media
        /// strip. The inner layout's 16-unit side margins plus the action row's 5-unit margins
        /// inset the buttons 21 units from each edge.
        /// </summary>
        private View CreateMediaSectionView()
        {
            var actionsLayout = new StackLayout
            {
                Margin = new Thickness(5, 10, 5, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 2,
                VerticalOptions = LayoutOptions.Start
            };
            // Buttons are added in a fixed left-to-right order: camera, gallery, signature. Each
            // one uses FillAndExpand, so the visible ones share the row's spare width, and hiding
            // one lets the others widen.
            actionsLayout.Children.Add(CreateMediaActionButton("IsShowCameraButton", AppSettings.MobileActiveTakePhoto, "TakePhotoCommand", "ic_camera_black", "label_text_camera"));
            actionsLayout.Children.Add(CreateMediaActionButton("IsShowGalleryButton", AppSettings.MobileActivePickPhoto, "PickPhotoCommand", "ic_folder_black", "label_text_media_files"));
            actionsLayout.Children.Add(CreateMediaActionButton("IsShowSignatureButton", AppSettings.MobileActiveSignature, "SignatureCommand", "ic_create_black", "label_text_signature"));

            var mediaLinksView = new RepeaterView
            {
                Margin = new Thickness(10, 10, 10, 0),
                HorizontalOptions = LayoutOptions.Center,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                Orientation = ScrollOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Start
            };
            // Items come from Intervention.MediaLinks on the binding context. The DataTemplate
            // calls CreateMediaLinkView to build a separate view for each item.
            mediaLinksView.SetBinding(RepeaterView.ItemsSourceProperty, "Intervention.MediaLinks");
            mediaLinksView.SetValue(RepeaterView.SpacingProperty, 5d);
            mediaLinksView.SetValue(RepeaterView.ItemTemplateProperty, new DataTemplate(CreateMediaLinkView));

            var contentLayout = new StackLayout
            {
                Margin = new Thickness(16, 0, 16, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                VerticalOptions = LayoutOptions.Start
            };
            contentLayout.Children.Add(actionsLayout);
            contentLayout.Children.Add(mediaLinksView);

            var rootLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                VerticalOptions = LayoutOptions.Start
            };
            rootLayout.Children.Add(contentLayout);
            return rootLayout;
        }

        /// <summary>
        /// Returns a rounded, shadowless frame holding an icon and a label. isVisiblePath and
        /// commandPath are binding paths into the inherited context, while isEnabled is a plain
        /// value.
        /// </summary>
        private static Frame CreateMediaActionButton(string isVisiblePath, bool isEnabled, string commandPath, string icon, string textKey)
        {
            var frame = new Frame
            {
                Padding = new Thickness(2, 4, 2, 4),
                BackgroundColor = Color.WhiteSmoke,
                BorderColor = Color.Gray,
                CornerRadius = 5,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            frame.SetBinding(VisualElement.IsVisibleProperty, isVisiblePath);
            // Binding to "." with the bool as source pins IsEnabled to the value passed in. The
            // setting is read once per call, so a later change does not reach a button that is
            // already built.
            frame.SetBinding(VisualElement.IsEnabledProperty, new Binding(".", source: isEnabled));

            // The frame acts as the button: a tap runs the command found at commandPath on the
            // frame's binding context.
            var tapGesture = new TapGestureRecognizer();
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            frame.GestureRecognizers.Add(tapGesture);

            var layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            layout.Children.Add(new Image
            {
                HeightRequest = 20,
                HorizontalOptions = LayoutOptions.Start,
                Source = icon,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 25
            });
            // The text is whatever Translate returns for textKey. A long result is cut at the end
            // with an ellipsis instead of wrapping, so the row stays one line high.
            layout.Children.Add(new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = Translate(textKey),
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center
            });

            frame.Content = layout;
            return frame;
        }
    }
}
