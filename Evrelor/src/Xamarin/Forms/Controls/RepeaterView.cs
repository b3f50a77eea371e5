/*
 * Renders ItemsSource into an inner StackLayout that serves as the scrolled content, one view per
 * item. Every relevant change clears and rebuilds all the views rather than patching them, so item
 * views are recreated and lose their own state. That covers a new source, a new template, a new
 * tap command, or any CollectionChanged from an observable source. The ScrollView's Orientation is
 * copied onto the stack so that items flow along the scroll direction.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;

namespace Xamarin.Forms.Controls
{
    /// <summary>
    /// A scrolling stack with one view per ItemsSource entry, made from ItemTemplate (or the
    /// template a DataTemplateSelector picks), rebuilt when the source or its items change. With
    /// an ItemTappedCommand, a tap on a row runs it with the row's item.
    /// </summary>
    [ContentProperty(nameof(ItemTemplate))]
    public class RepeaterView : ScrollView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RepeaterView), null, propertyChanged: ItemsSourceChanged);
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RepeaterView), null, propertyChanged: (b, o, n) => ((RepeaterView)b).Build());
        public static readonly BindableProperty SpacingProperty = BindableProperty.Create(nameof(Spacing), typeof(double), typeof(RepeaterView), 0d, propertyChanged: (b, o, n) => ((RepeaterView)b).stack.Spacing = (double)n);
        /// <summary>
        /// Changing the command rebuilds the rows, so each row gets a recognizer tied to the new
        /// command.
        /// </summary>
        public static readonly BindableProperty ItemTappedCommandProperty = BindableProperty.Create(nameof(ItemTappedCommand), typeof(ICommand), typeof(RepeaterView), null, propertyChanged: (b, o, n) => ((RepeaterView)b).Build());

        /// <summary>
        /// Holds the generated item views; the Spacing property writes through to this stack.
        /// </summary>
        readonly StackLayout stack = new StackLayout { Spacing = 0 };

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public double Spacing
        {
            get => (double)GetValue(SpacingProperty);
            set => SetValue(SpacingProperty, value);
        }

        public ICommand ItemTappedCommand
        {
            get => (ICommand)GetValue(ItemTappedCommandProperty);
            set => SetValue(ItemTappedCommandProperty, value);
        }

        public RepeaterView()
        {
            Content = stack;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // A horizontal scroll lays the items out in a row; any other orientation stacks them
            // vertically.
            if (propertyName == OrientationProperty.PropertyName)
            {
                stack.Orientation = Orientation == ScrollOrientation.Horizontal ? StackOrientation.Horizontal : StackOrientation.Vertical;
            }
        }

        static void ItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (RepeaterView)bindable;
            // Unsubscribes from the previous collection first, so an old source no longer rebuilds
            // this view. A plain IEnumerable without change notifications is read only on each
            // Build.
            if (oldValue is INotifyCollectionChanged oldItems)
            {
                oldItems.CollectionChanged -= view.ItemsChanged;
            }
            if (newValue is INotifyCollectionChanged newItems)
            {
                newItems.CollectionChanged += view.ItemsChanged;
            }
            view.Build();
        }

        void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Build();
        }

        void Build()
        {
            stack.Children.Clear();
            // A missing source or template leaves the view empty, because the children have
            // already been cleared.
            if (ItemsSource == null || ItemTemplate == null)
            {
                return;
            }
            foreach (var item in ItemsSource)
            {
                // A DataTemplateSelector is asked once per item, so items can get different
                // templates; a null template from the selector skips that item.
                var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
                var made = template?.CreateContent();
                // A template may produce a View or a ViewCell, whose View is used; anything else
                // is skipped.
                var view = made as View ?? (made as ViewCell)?.View;
                if (view == null)
                {
                    continue;
                }
                // Each view's context is its own item, so the template's bindings resolve against
                // that item.
                view.BindingContext = item;
                if (ItemTappedCommand != null)
                {
                    // The item is fixed as the command parameter when the row is built; a later
                    // rebuild makes new recognizers.
                    var tap = new TapGestureRecognizer { Command = ItemTappedCommand, CommandParameter = item };
                    view.GestureRecognizers.Add(tap);
                }
                stack.Children.Add(view);
            }
        }
    }
}
