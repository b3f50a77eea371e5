/*
 * Builds, in code instead of XAML, the view for the speakers section of the new-intervention page.
 * It stacks a frame with the assigned speaker's name and an unassign button, a list of child
 * interventions, and a tappable add-speaker frame. Each part binds to the binding context the
 * template is given, except the unassign command, which comes from the page's own binding context.
 * Three separate boolean properties set the visibility of the three parts, so each can be shown or
 * hidden on its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    public partial class NewInterventionPage : Xamarin.Forms.Controls.ExtendContentPage
    {
        #region Constructor


        #endregion Constructor

        #region DataTemplates

        /// <summary>
        /// The object return type matches the Func&lt;object&gt; that the DataTemplate constructor
        /// takes, which is how LoadChildInterventionTemplate is used below.
        /// </summary>
        object LoadSpeakersContentTemplate()
        {
            // The name is bound through a Span inside a FormattedString, so it reads
            // Intervention.FullNameDisplay from the item context rather than a plain Label.Text.
            var speakerName = new Span();
            speakerName.SetBinding(Span.TextProperty, "Intervention.FullNameDisplay");

            var unassignButton = new ImageButton
            {
                Padding = new Thickness(4),
                BackgroundColor = Color.Transparent,
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.End,
                Source = "ico_cross_close",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 25
            };
            // The button shows only when AllowUserToUnassignHimself is true, and only while its
            // enclosing frame is visible too.
            unassignButton.SetBinding(VisualElement.IsVisibleProperty, "AllowUserToUnassignHimself");
            // Setting source to this resolves the command against the page, so the item context
            // doesn't need an UnassignCommand. Because the path goes through the page's
            // BindingContext, it follows any later change of that context.
            unassignButton.SetBinding(ImageButton.CommandProperty, new Binding("BindingContext.UnassignCommand", source: this));
            // The "." path passes the template's whole binding context as the parameter, which
            // tells the page-level command which item to unassign.
            unassignButton.SetBinding(ImageButton.CommandParameterProperty, ".");

            var speakerFrame = new Frame
            {
                Padding = new Thickness(5),
                BackgroundColor = Color.White,
                BorderColor = Color.FromRgba(198, 198, 198, 255),
                CornerRadius = 5,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        new Label
                        {
                            FontSize = 16,
                            HeightRequest = 25,
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            TextColor = Color.FromRgba(35, 62, 119, 255),
                            VerticalTextAlignment = TextAlignment.Center,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            FormattedText = new FormattedString
                            {
                                Spans =
                                {
                                    speakerName
                                }
                            }
                        },

                        unassignButton
                    }
                }
            };
            // Hiding this frame also hides the unassign button inside it, whatever
            // AllowUserToUnassignHimself says.
            speakerFrame.SetBinding(VisualElement.IsVisibleProperty, "IsAssignHimself");

            // Each entry of Intervention.ChildInterventions is rendered through
            // LoadChildInterventionTemplate. Spacing 0 lets the rows sit flush between the speaker
            // frame and the add-speaker frame.
            var childInterventions = new Xamarin.Forms.Controls.ExtendedStackLayout
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                VerticalOptions = LayoutOptions.Start,
                ItemTemplate = new DataTemplate(LoadChildInterventionTemplate)
            };
            childInterventions.SetBinding(Xamarin.Forms.Controls.ExtendedStackLayout.ItemsSourceProperty, "Intervention.ChildInterventions");

            var addSpeakerText = new Xamarin.Forms.Extensions.TranslateExtension();
            // The translation key is resolved once, in the call to ProvideValue below, with a null
            // service provider. The label gets a plain string, so it won't follow a later language
            // change.
            addSpeakerText.SetValue(Xamarin.Forms.Extensions.TranslateExtension.KeyProperty, "label_text_add_speaker");

            var addSpeakerTap = new TapGestureRecognizer();
            // Unlike the unassign command, AddSpeakerCommand is looked up on the item context. The
            // recognizer sits on the frame, so a tap anywhere on it fires the command.
            addSpeakerTap.SetBinding(TapGestureRecognizer.CommandProperty, "AddSpeakerCommand");

            var addSpeakerFrame = new Frame
            {
                Margin = new Thickness(0, 8, 0, 0),
                Padding = new Thickness(10, 10),
                BackgroundColor = Color.White,
                BorderColor = Color.FromRgba(198, 198, 198, 255),
                CornerRadius = 5,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Content = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                    Children =
                    {
                        new Label
                        {
                            FontAttributes = FontAttributes.Bold,
                            FontSize = 16,
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            Text = (string)((IMarkupExtension)addSpeakerText).ProvideValue(null),
                            TextColor = Color.FromRgba(35, 62, 119, 255),
                            VerticalOptions = LayoutOptions.Center
                        }
                    }
                },
                GestureRecognizers =
                {
                    addSpeakerTap
                }
            };
            // Tying visibility to CanEditUser removes the add-speaker entry point entirely when
            // editing isn't allowed.
            addSpeakerFrame.SetBinding(VisualElement.IsVisibleProperty, "CanEditUser");

            return new StackLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                VerticalOptions = LayoutOptions.Start,
                Children =
                {
                    new StackLayout
                    {
                        // The margin is 16 on the left and right, 10 on top and 0 at the bottom.
                        // The white outer layout fills the space around it.
                        Margin = new Thickness(16, 10, 16, 0),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Spacing = 0,
                        VerticalOptions = LayoutOptions.Start,
                        Children =
                        {
                            speakerFrame,
                            childInterventions,
                            addSpeakerFrame
                        }
                    }
                }
            };
        }

        #endregion DataTemplates
    }
}
