/*
 * Builds, in code, the template that lists an intervention's issues on the detail page.
 * CreateIssuesTemplate returns a DataTemplate whose factory makes a container holding a top
 * separator and an ExtendedStackLayout. That layout is bound to Intervention.IssuesList, and its
 * item taps are bound to ViewIssueCommand. Each item is drawn by CreateIssueRow as a label with
 * the issue code and title, followed by a separator. CreateIssueSeparator supplies the grey
 * horizontal rule for both the container and the rows.
 */
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    public partial class InterventionDetailPage : ContentPage
    {

        private DataTemplate CreateIssuesTemplate()
        {
            // The factory runs once per instantiation, so each use of the template gets its own
            // views and name scope.
            return new DataTemplate(() =>
            {
                var container = new StackLayout
                {
                    Spacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                var listview = new ExtendedStackLayout
                {
                    StyleId = "listview",
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                // The name scope is attached to the container so the "listview" name is registered
                // in this instance only.
                var nameScope = new NameScope();
                NameScope.SetNameScope(container, nameScope);
                ((INameScope)nameScope).RegisterName("listview", listview);

                // Added first, so the rule sits above the first issue row.
                container.Children.Add(CreateIssueSeparator());

                listview.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(8));
                listview.SetBinding(ExtendedStackLayout.ItemsSourceProperty, new Binding("Intervention.IssuesList"));
                listview.SetBinding(ExtendedStackLayout.ItemTappedCommandProperty, new Binding("ViewIssueCommand"));
                // Zero spacing leaves each row's separator margin as the only gap between issues.
                listview.SetValue(StackLayout.SpacingProperty, 0d);
                listview.SetValue(ExtendedStackLayout.ItemTemplateProperty, new DataTemplate(CreateIssueRow));
                container.Children.Add(listview);

                return container;
            });
        }

        private static object CreateIssueRow()
        {
            var row = new StackLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };

            var codeSpan = new Span { TextColor = Color.Black };
            // For issue_code 12 and issue_title "Leak", the two spans read " N° 12 -" and " Leak",
            // giving " N° 12 - Leak".
            codeSpan.SetBinding(Span.TextProperty, new Binding("issue_code", stringFormat: " N° {0} -"));

            var titleSpan = new Span { TextColor = Color.Black };
            titleSpan.SetBinding(Span.TextProperty, new Binding("issue_title", stringFormat: " {0}"));

            var formattedText = new FormattedString();
            formattedText.Spans.Add(codeSpan);
            formattedText.Spans.Add(titleSpan);

            var label = new Label
            {
                FontSize = 14,
                VerticalOptions = LayoutOptions.Start,
                FormattedText = formattedText
            };
            row.Children.Add(label);

            var separator = CreateIssueSeparator();
            // The 10-unit bottom margin sets the space below each row.
            separator.Margin = new Thickness(0, 0, 0, 10);
            row.Children.Add(separator);

            return row;
        }

        private static Separator CreateIssueSeparator()
        {
            var separator = new Separator
            {
                BackgroundColor = new Color(0.8, 0.8, 0.8, 1),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            separator.SetValue(Separator.OrientationProperty, Separator.SeparatorOrientation.Horizontal);
            return separator;
        }
    }
}
