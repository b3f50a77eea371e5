/*
 * Builds both of its parts into one inner stack. Changing either template rebuilds the header and
 * the content from scratch, while changing Expanded only flips the content's visibility. Expanded
 * binds two-way, so a tap on the header is written back to the bound source. Spacing is passed
 * straight into the inner stack.
 */
namespace Xamarin.Forms.Controls
{
    /// <summary>
    /// A framed section: the header built from HeaderTemplate, then the content built from
    /// ContentTemplate, shown only while Expanded. A tap on the header toggles Expanded. Both parts
    /// inherit the section's BindingContext.
    /// </summary>
    public class ExpandableView : Frame
    {
        public static readonly BindableProperty ExpandedProperty = BindableProperty.Create(nameof(Expanded), typeof(bool), typeof(ExpandableView), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((ExpandableView)b).ShowContent());
        public static readonly BindableProperty HeaderTemplateProperty = BindableProperty.Create(nameof(HeaderTemplate), typeof(DataTemplate), typeof(ExpandableView), null, propertyChanged: (b, o, n) => ((ExpandableView)b).Build());
        public static readonly BindableProperty ContentTemplateProperty = BindableProperty.Create(nameof(ContentTemplate), typeof(DataTemplate), typeof(ExpandableView), null, propertyChanged: (b, o, n) => ((ExpandableView)b).Build());
        public static readonly BindableProperty SpacingProperty = BindableProperty.Create(nameof(Spacing), typeof(double), typeof(ExpandableView), 0d, propertyChanged: (b, o, n) => ((ExpandableView)b).layout.Spacing = (double)n);

        readonly StackLayout layout = new StackLayout { Spacing = 0 };
        /// <summary>
        /// The view that the last Build made from ContentTemplate, kept so that ShowContent can
        /// toggle it. It is null when there is no content template.
        /// </summary>
        View content;

        public bool Expanded
        {
            get => (bool)GetValue(ExpandedProperty);
            set => SetValue(ExpandedProperty, value);
        }

        public DataTemplate HeaderTemplate
        {
            get => (DataTemplate)GetValue(HeaderTemplateProperty);
            set => SetValue(HeaderTemplateProperty, value);
        }

        public DataTemplate ContentTemplate
        {
            get => (DataTemplate)GetValue(ContentTemplateProperty);
            set => SetValue(ContentTemplateProperty, value);
        }

        public double Spacing
        {
            get => (double)GetValue(SpacingProperty);
            set => SetValue(SpacingProperty, value);
        }

        public ExpandableView()
        {
            Padding = 0;
            Content = layout;
        }

        void Build()
        {
            // Rebuilding throws away the old header together with its tap recognizer, so each
            // Build attaches a fresh one without piling up handlers.
            layout.Children.Clear();
            var header = Create(HeaderTemplate);
            if (header != null)
            {
                var tap = new TapGestureRecognizer();
                tap.Tapped += (s, e) => Expanded = !Expanded;
                header.GestureRecognizers.Add(tap);
                layout.Children.Add(header);
            }
            content = Create(ContentTemplate);
            if (content != null)
            {
                layout.Children.Add(content);
            }
            // Applies the current Expanded to the new content, which would otherwise start visible
            // whatever Expanded says.
            ShowContent();
        }

        void ShowContent()
        {
            if (content != null)
            {
                content.IsVisible = Expanded;
            }
        }

        static View Create(DataTemplate template)
        {
            var made = template?.CreateContent();
            // A template may hold a plain View or a ViewCell; a cell's View is unwrapped. Anything
            // else gives null, and that part is left out.
            return made as View ?? (made as ViewCell)?.View;
        }
    }
}
