// Stand-in for Syncfusion.SfListView.XForms (not served here): only the members Evrelor calls.
// The list is a Xamarin.Forms ListView that keeps its own display order, so rows can be dragged.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    /// <summary>How many rows can be selected.</summary>
    public enum SelectionMode
    {
        None,
        Single,
        SingleDeselect,
        Multiple,
    }

    /// <summary>How row heights follow their content.</summary>
    public enum AutoFitMode
    {
        None,
        Height,
        DynamicHeight,
    }

    /// <summary>What starts dragging a row.</summary>
    [Flags]
    public enum DragStartMode
    {
        None = 0,
        OnHold = 1,
        OnDragIndicator = 2,
    }

    /// <summary>The stage of a row drag.</summary>
    public enum DragAction
    {
        Start,
        Dragging,
        Drop,
    }

    /// <summary>A row drag: raised before the list moves the row; Cancel keeps it in place.</summary>
    public class ItemDraggingEventArgs : EventArgs
    {
        public DragAction Action { get; set; }

        public int OldIndex { get; set; }

        public int NewIndex { get; set; }

        public object ItemData { get; set; }

        public bool Cancel { get; set; }
    }

    /// <summary>
    /// A list whose rows can be dragged to a new place. The items of <see cref="ItemsSource"/> are copied
    /// into the list's own collection, which a drag reorders; the source is left to the app.
    /// </summary>
    public class SfListView : Xamarin.Forms.ListView
    {
        public new static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(
            nameof(SelectionMode), typeof(SelectionMode), typeof(SfListView), SelectionMode.Single,
            propertyChanged: (b, o, n) => ((Xamarin.Forms.ListView)b).SelectionMode = (SelectionMode)n == SelectionMode.None ? ListViewSelectionMode.None : ListViewSelectionMode.Single);

        public new static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView), null,
            propertyChanged: (b, o, n) => ((SfListView)b).CopySource());

        public static readonly BindableProperty ItemSizeProperty = BindableProperty.Create(
            nameof(ItemSize), typeof(double), typeof(SfListView), 40d);

        public static readonly BindableProperty AutoFitModeProperty = BindableProperty.Create(
            nameof(AutoFitMode), typeof(AutoFitMode), typeof(SfListView), AutoFitMode.None);

        public static readonly BindableProperty DragStartModeProperty = BindableProperty.Create(
            nameof(DragStartMode), typeof(DragStartMode), typeof(SfListView), DragStartMode.None);

        ObservableCollection<object> _items = new ObservableCollection<object>();

        /// <summary>How the list scrolls while a row is dragged near its edges.</summary>
        public AutoScroller AutoScroller { get; } = new AutoScroller();

        /// <summary>Raised at each stage of a row drag.</summary>
        public event EventHandler<ItemDraggingEventArgs> ItemDragging;

        public new SelectionMode SelectionMode
        {
            get => (SelectionMode)GetValue(SelectionModeProperty);
            set => SetValue(SelectionModeProperty, value);
        }

        /// <summary>The items shown; the rows keep their own order once set.</summary>
        public new IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public double ItemSize
        {
            get => (double)GetValue(ItemSizeProperty);
            set => SetValue(ItemSizeProperty, value);
        }

        public AutoFitMode AutoFitMode
        {
            get => (AutoFitMode)GetValue(AutoFitModeProperty);
            set => SetValue(AutoFitModeProperty, value);
        }

        public DragStartMode DragStartMode
        {
            get => (DragStartMode)GetValue(DragStartModeProperty);
            set => SetValue(DragStartModeProperty, value);
        }

        /// <summary>
        /// Drags the row at <paramref name="oldIndex"/> to <paramref name="newIndex"/>: raises ItemDragging
        /// (Start, then Drop) and moves the row unless a handler cancels. True if the row moved.
        /// </summary>
        public bool MoveItem(int oldIndex, int newIndex)
        {
            var items = _items;
            if (DragStartMode == DragStartMode.None || oldIndex < 0 || oldIndex >= items.Count || newIndex < 0 || newIndex >= items.Count)
            {
                return false;
            }
            var item = items[oldIndex];
            var start = new ItemDraggingEventArgs { Action = DragAction.Start, OldIndex = oldIndex, NewIndex = oldIndex, ItemData = item };
            ItemDragging?.Invoke(this, start);
            if (start.Cancel)
            {
                return false;
            }
            var drop = new ItemDraggingEventArgs { Action = DragAction.Drop, OldIndex = oldIndex, NewIndex = newIndex, ItemData = item };
            ItemDragging?.Invoke(this, drop);
            if (drop.Cancel || oldIndex == newIndex || items != _items)
            {
                return false;
            }
            items.Move(oldIndex, newIndex);
            return true;
        }

        void CopySource()
        {
            var source = ItemsSource;
            _items = new ObservableCollection<object>(source?.Cast<object>() ?? Enumerable.Empty<object>());
            base.ItemsSource = source == null ? null : _items;
        }
    }

    /// <summary>
    /// Scrolling while a row is dragged: whether a drag past the list's bounds scrolls it, and how
    /// near its edges a drag starts scrolling. The text screen has no scrolling, so it only keeps
    /// the values.
    /// </summary>
    public class AutoScroller
    {
        public bool AllowOutsideScroll { get; set; } = true;

        public double ScrollMargin { get; set; }
    }

    /// <summary>The handle a row is dragged by.</summary>
    public class DragIndicatorView : ContentView
    {
        public static readonly BindableProperty ListViewProperty = BindableProperty.Create(
            nameof(ListView), typeof(SfListView), typeof(DragIndicatorView), null);

        public SfListView ListView
        {
            get => (SfListView)GetValue(ListViewProperty);
            set => SetValue(ListViewProperty, value);
        }
    }
}
