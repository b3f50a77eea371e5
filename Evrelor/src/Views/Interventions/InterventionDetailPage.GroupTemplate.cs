/*
 * Builds the category block of the intervention detail page in code. It places a horizontal
 * separator above a white padded panel that holds the category title, optional start and end date
 * rows, a templated member list and a centred button row. Labels and row visibility bind to paths
 * under Intervention.Category on the inherited binding context. Visibility goes through a
 * converter found by key in page or application resources, and caption text comes from a
 * translation extension invoked directly.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PlatformConfiguration;
using FFImageLoading.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;

namespace Evrelor.Views.Interventions
{
    public partial class InterventionDetailPage : ContentPage
    {
        /// <summary>
        /// Each call builds a new tree whose bindings resolve against the BindingContext the
        /// returned root inherits. The root must therefore sit where that context exposes
        /// Intervention and ViewInterventionGroupCommand.
        /// </summary>
        private object LoadCategoryTemplate()
        {
            var root = new StackLayout
            {
                Spacing = 0d,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var separator = new Separator
            {
                BackgroundColor = Color.FromHex("#CCCCCC"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            separator.SetValue(Separator.OrientationProperty, Separator.SeparatorOrientation.Horizontal);
            root.Children.Add(separator);

            var content = new StackLayout
            {
                Padding = new Thickness(8d),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0d,
                VerticalOptions = LayoutOptions.Start
            };
            // Hiding this panel also hides every row, the member list and the button added below.
            // A category whose converter reports no title shows only the separator.
            content.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, new Binding("Intervention.Category.Title", converter: FindConverter("HasDataConverter")));

            var titleRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0d
            };
            var titleLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 16d,
                TextColor = Color.Black
            };
            // For example, a title of "Plumbing" is displayed as "- Plumbing".
            titleLabel.SetBinding(Label.TextProperty, new Binding("Intervention.Category.Title", stringFormat: "- {0}"));
            titleRow.Children.Add(titleLabel);
            content.Children.Add(titleRow);

            var startDateRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0d
            };
            // Only this row collapses when the start date has no data, so the title and other rows
            // keep their places.
            startDateRow.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, new Binding("Intervention.Category.StartDate", converter: FindConverter("HasDataConverter")));
            var startDateCaption = new Label
            {
                FontSize = 15d,
                Text = Translate("text_start_date"),
                TextColor = Color.Black
            };
            startDateRow.Children.Add(startDateCaption);
            var startDateLabel = new Label
            {
                FontSize = 15d,
                TextColor = Color.Black
            };
            // The caption and value sit side by side in the horizontal row, so the colon appears
            // right after the caption. The date renders as two-digit day and month and a
            // four-digit year.
            startDateLabel.SetBinding(Label.TextProperty, new Binding("Intervention.Category.StartDate", stringFormat: ": {0:dd/MM/yyyy}"));
            startDateRow.Children.Add(startDateLabel);
            content.Children.Add(startDateRow);

            var endDateRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0d
            };
            endDateRow.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, new Binding("Intervention.Category.EndDate", converter: FindConverter("HasDataConverter")));
            var endDateCaption = new Label
            {
                FontSize = 15d,
                Text = Translate("text_end_date"),
                TextColor = Color.Black
            };
            endDateRow.Children.Add(endDateCaption);
            var endDateLabel = new Label
            {
                FontSize = 15d,
                TextColor = Color.Black
            };
            endDateLabel.SetBinding(Label.TextProperty, new Binding("Intervention.Category.EndDate", stringFormat: ": {0:dd/MM/yyyy}"));
            endDateRow.Children.Add(endDateLabel);
            content.Children.Add(endDateRow);

            // The group's team, its leader marked.
            var members = new ExtendedStackLayout { Spacing = 0d };
            members.SetBinding(ExtendedStackLayout.ItemsSourceProperty, new Binding("Intervention.Category.Members"));
            // The template is assigned as a fixed value, not bound, so every member item uses the
            // same template for as long as this tree lives.
            members.SetValue(ExtendedStackLayout.ItemTemplateProperty, CreateGroupMemberTemplate());
            content.Children.Add(members);

            var groupRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0d,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            // The binding has a fixed source and no path, so its value is
            // AppSettings.MobileDisplayInterventionGroup itself, taken apart from the binding
            // context.
            groupRow.SetBinding(Xamarin.Forms.VisualElement.IsVisibleProperty, new Binding { Source = AppSettings.MobileDisplayInterventionGroup });
            var groupButton = new Button
            {
                Margin = new Thickness(8d, 8d, 0d, 8d),
                Padding = new Thickness(10d, 0d, 10d, 0d),
                BackgroundColor = Color.FromHex("#233E77"),
                CornerRadius = 5,
                FontSize = 16d,
                HeightRequest = 40d,
                Text = Translate("button_see_details"),
                TextColor = Color.White
            };
            // The command path is resolved against the page-level context, not against
            // Intervention.Category.
            groupButton.SetBinding(Button.CommandProperty, new Binding("ViewInterventionGroupCommand"));
            groupRow.Children.Add(groupButton);
            content.Children.Add(groupRow);

            root.Children.Add(content);
            return root;
        }

        /// <summary>
        /// Page resources are searched first, so a page entry with the same key wins over the
        /// application one. A key found but holding a non-converter gives null from the cast
        /// without falling through. If neither dictionary has the key, the binding gets no
        /// converter.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            if (Xamarin.Forms.Application.Current != null && Xamarin.Forms.Application.Current.Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            return null;
        }

        private static string Translate(string key)
        {
            // ProvideValue is called with a null service provider, so the text is resolved once
            // while the tree is built and stays a fixed string afterwards.
            var extension = new TranslateExtension();
            extension.SetValue(TranslateExtension.KeyProperty, key);
            // The cast assumes a string result, and any other non-null type throws
            // InvalidCastException.
            return (string)((IMarkupExtension)extension).ProvideValue(null);
        }
    }
}
