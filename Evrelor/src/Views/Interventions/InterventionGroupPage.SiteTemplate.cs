/*
 * Builds, in code, the data template for an intervention's address card: a horizontal separator
 * above a white padded stack of label rows for name, company, email, phone, address, access
 * instructions and comment. Each row's formatted text joins a prefix span with a span bound to a
 * path under Intervention.Category.Address. The row's visibility is bound to that same path
 * through the HasDataConverter resource. Email and phone values become tappable spans that invoke
 * commands found on the binding context.
 */
using System;
using Plugin.Messaging;
using Xamarin.Forms;

using Evrelor.ViewModels.Interventions;
using Plugin.Geolocator.Abstractions;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;

namespace Evrelor.Views.Interventions
{
    public partial class InterventionGroupPage : ContentPage
    {
        /// <summary>
        /// The template wraps the factory method rather than one view instance, so each use of the
        /// template builds its own view tree and looks up the resources again.
        /// </summary>
        private DataTemplate CreateAddressDetailsTemplate()
        {
            return new DataTemplate(CreateAddressDetailsView);
        }

        private View CreateAddressDetailsView()
        {
            // These are explicit casts, so they throw if a resource is not of the cast type.
            var hasDataConverter = (IValueConverter)GetResource("HasDataConverter");
            var primaryColor = (Color)GetResource("PrimaryColor");

            var root = new StackLayout
            {
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var separator = new Separator
            {
                BackgroundColor = new Color(0.8, 0.8, 0.8, 1),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            separator.SetValue(Separator.OrientationProperty, Separator.SeparatorOrientation.Horizontal);
            // The separator is added before the details stack, so it sits above it in the vertical
            // root.
            root.Children.Add(separator);

            var details = new StackLayout
            {
                Padding = new Thickness(8),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                VerticalOptions = LayoutOptions.Start
            };

            // Full name
            var fullNameText = new FormattedString();
            fullNameText.Spans.Add(new Span { Text = Translate("label_text_full_name"), TextColor = primaryColor });
            fullNameText.Spans.Add(new Span { Text = ":", TextColor = primaryColor });
            // The format " {0}" adds a leading space, so with a translated prefix P and a value V
            // the row reads "P: V".
            fullNameText.Spans.Add(CreateBoundSpan("Intervention.Category.Address.FullName", " {0}", primaryColor));
            // Visibility uses the same path as the value span, so each row shows or hides by the
            // converter's result for its own field.
            details.Children.Add(CreateHeaderLabel("Intervention.Category.Address.FullName", hasDataConverter, fullNameText));

            // Company
            var companyText = new FormattedString();
            // Here the prefix is itself bound, with no format, and takes its text from
            // AddressSocieteName on the binding context rather than from Translate.
            companyText.Spans.Add(CreateBoundSpan("AddressSocieteName", null, primaryColor));
            companyText.Spans.Add(new Span { Text = ":", TextColor = primaryColor });
            companyText.Spans.Add(CreateBoundSpan("Intervention.Category.Address.Societe", " {0}", primaryColor));
            details.Children.Add(CreateHeaderLabel("Intervention.Category.Address.Societe", hasDataConverter, companyText));

            // Email
            var emailText = new FormattedString();
            emailText.Spans.Add(new Span { Text = Translate("label_text_email"), TextColor = primaryColor });
            emailText.Spans.Add(new Span { Text = ":", TextColor = primaryColor });
            // SendMailCommand is resolved by name on the binding context; if it is not found
            // there, the span has no command to run when tapped.
            emailText.Spans.Add(CreateLinkSpan("Intervention.Category.Address.Email", "SendMailCommand"));
            details.Children.Add(CreateHeaderLabel("Intervention.Category.Address.Email", hasDataConverter, emailText));

            // Phone
            var phoneText = new FormattedString();
            phoneText.Spans.Add(new Span { Text = Translate("label_text_phone"), TextColor = primaryColor });
            phoneText.Spans.Add(new Span { Text = ":", TextColor = primaryColor });
            phoneText.Spans.Add(CreateLinkSpan("Intervention.Category.Address.Phone", "OpenPhoneCall"));
            details.Children.Add(CreateHeaderLabel("Intervention.Category.Address.Phone", hasDataConverter, phoneText));

            // Full address
            var addressText = new FormattedString();
            addressText.Spans.Add(new Span { FontSize = 14, Text = Translate("text_full_address"), TextColor = primaryColor });
            // The format ": {0}" puts the colon inside the bound span, so wrapped rows need no
            // separate colon span; a value V reads "P: V".
            addressText.Spans.Add(CreateBoundSpan("Intervention.Category.Address.FullAddressNoCode", ": {0}", primaryColor, 14));
            details.Children.Add(CreateWrappedLabel("Intervention.Category.Address.FullAddressNoCode", hasDataConverter, addressText));

            // Access instructions
            var instructionsText = new FormattedString();
            // Unlike the other prefixes, this text is a fixed literal and does not go through
            // Translate.
            instructionsText.Spans.Add(new Span { FontSize = 14, Text = "N° appartement, code porte ...", TextColor = primaryColor });
            instructionsText.Spans.Add(CreateBoundSpan("Intervention.Category.Address.Instructions", ": {0}", primaryColor, 14));
            details.Children.Add(CreateWrappedLabel("Intervention.Category.Address.Instructions", hasDataConverter, instructionsText));

            // Comment
            var commentText = new FormattedString();
            commentText.Spans.Add(new Span { FontSize = 14, Text = Translate("label_text_comment"), TextColor = primaryColor });
            commentText.Spans.Add(CreateBoundSpan("Intervention.Category.Address.Comment", ": {0}", primaryColor, 14));
            details.Children.Add(CreateWrappedLabel("Intervention.Category.Address.Comment", hasDataConverter, commentText));

            root.Children.Add(details);
            return root;
        }

        private static Label CreateHeaderLabel(string visibilityPath, IValueConverter hasDataConverter, FormattedString text)
        {
            var label = new Label
            {
                FontSize = 14,
                VerticalOptions = LayoutOptions.Start
            };
            label.SetBinding(VisualElement.IsVisibleProperty, new Binding(visibilityPath, converter: hasDataConverter));
            label.FormattedText = text;
            return label;
        }

        /// <summary>
        /// Wrapped rows set no font size on the label, so their callers pass FontSize 14 to each
        /// span to match the header rows.
        /// </summary>
        private static Label CreateWrappedLabel(string visibilityPath, IValueConverter hasDataConverter, FormattedString text)
        {
            var label = new Label
            {
                LineBreakMode = LineBreakMode.WordWrap
            };
            label.SetBinding(VisualElement.IsVisibleProperty, new Binding(visibilityPath, converter: hasDataConverter));
            label.FormattedText = text;
            return label;
        }

        /// <summary>
        /// When fontSize is null the span keeps its default size, and a null stringFormat shows the
        /// bound value as it is.
        /// </summary>
        private static Span CreateBoundSpan(string path, string stringFormat, Color textColor, double? fontSize = null)
        {
            var span = new Span();
            if (fontSize.HasValue)
                span.FontSize = fontSize.Value;
            span.SetBinding(Span.TextProperty, new Binding(path, stringFormat: stringFormat));
            span.TextColor = textColor;
            return span;
        }

        private static Span CreateLinkSpan(string path, string commandPath)
        {
            var span = new Span
            {
                TextColor = Color.DeepSkyBlue,
                TextDecorations = TextDecorations.Underline
            };
            // The text binding adds a leading space, but the command parameter binds the same path
            // with no format, so a value V displays as " V" while the command receives V.
            span.SetBinding(Span.TextProperty, new Binding(path, stringFormat: " {0}"));

            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(path));
            // The recognizer is attached to the span rather than to the label, so only the link
            // text responds to taps.
            span.GestureRecognizers.Add(tap);
            return span;
        }
    }
}
