/*
 * Shows one child view for each item of a bound list, built from ItemTemplate, and keeps the
 * children in step with an observable source by following its add, remove, replace and reset
 * notifications. Setting ItemsSource runs ItemsChanged, which moves the collection-changed
 * subscription from the old list to the new one and rebuilds the children; later changes go
 * through OnItemsSourceCollectionChanged. Both paths use ViewFor to make each view and attach a
 * tap recognizer that leads to SendItemTapped, which runs ItemTappedCommand and raises ItemTapped.
 * When CanDragNDrop is on, a pan recognizer lets a view be dragged, and on release Pan_PanUpdated
 * hands source and target child indices to ItemDragNDropCommand without reordering children
 * itself. Exceptions on the list and tap paths are written to a device log through StorageHelper
 * instead of propagating.
 */
using Evrelor.Helpers;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;

namespace Xamarin.Forms.Controls
{
    public class ExtendedStackLayout : StackLayout
    {
        /// <summary>
        /// Read only inside ViewFor, so changing it affects views created afterwards and not views
        /// already shown.
        /// </summary>
        public static readonly BindableProperty CanDragNDropProperty = BindableProperty.Create($"{nameof(CanDragNDrop)}", typeof(bool), typeof(ExtendedStackLayout), false, BindingMode.OneWay);
        public static readonly BindableProperty ItemDragNDropCommandProperty = BindableProperty.Create($"{nameof(ItemDragNDropCommand)}", typeof(ICommand), typeof(ExtendedStackLayout), null, BindingMode.OneWay);
        public static readonly BindableProperty ItemDragNDropCommandParameterProperty = BindableProperty.Create($"{nameof(ItemDragNDropCommandParameter)}", typeof(object), typeof(ExtendedStackLayout), null, BindingMode.OneWay);
        /// <summary>
        /// ItemsChanged is the property-changed callback, and it is what wires the collection
        /// subscription and builds the children.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create($"{nameof(ItemsSource)}", typeof(IList), typeof(ExtendedStackLayout), null, BindingMode.OneWay, null, ItemsChanged);
        /// <summary>
        /// Also read only in ViewFor; while it is null, ViewFor returns null and items produce no
        /// child.
        /// </summary>
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create($"{nameof(ItemTemplate)}", typeof(DataTemplate), typeof(ExtendedStackLayout), null, BindingMode.OneWay);
        public static readonly BindableProperty ItemTappedCommandProperty = BindableProperty.Create($"{nameof(ItemTappedCommand)}", typeof(ICommand), typeof(ExtendedStackLayout), null, BindingMode.OneWay);
        /// <summary>
        /// When set, this value replaces the tapped item as what CanExecute and Execute receive.
        /// </summary>
        public static readonly BindableProperty ItemTappedCommandParameterProperty = BindableProperty.Create($"{nameof(ItemTappedCommandParameter)}", typeof(object), typeof(ExtendedStackLayout), null, BindingMode.OneWay);

        /// <summary>
        /// Raised after the tap command has had its chance to run, carrying the item and an index.
        /// </summary>
        public event EventHandler<ItemTappedEventArgs> ItemTapped;

        public ICommand ItemDragNDropCommand
        {
            get => (ICommand)GetValue(ItemDragNDropCommandProperty);
            set => SetValue(ItemDragNDropCommandProperty, value);
        }

        public object ItemDragNDropCommandParameter
        {
            get => GetValue(ItemDragNDropCommandParameterProperty);
            set => SetValue(ItemDragNDropCommandParameterProperty, value);
        }

        public bool CanDragNDrop
        {
            get => (bool)GetValue(CanDragNDropProperty);
            set => SetValue(CanDragNDropProperty, value);
        }

        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public ICommand ItemTappedCommand
        {
            get => (ICommand)GetValue(ItemTappedCommandProperty);
            set => SetValue(ItemTappedCommandProperty, value);
        }

        public object ItemTappedCommandParameter
        {
            get => GetValue(ItemTappedCommandParameterProperty);
            set => SetValue(ItemTappedCommandParameterProperty, value);
        }

        /// <summary>
        /// A single pair of start values serves the pan recognizers of every child, recorded when a
        /// pan starts.
        /// </summary>
        private double _startTranslationX;
        private double _startTranslationY;
        /// <summary>
        /// Last vertical offset seen while running; the completion step uses it instead of the
        /// completed event's own TotalY.
        /// </summary>
        private double _endY;

        public ExtendedStackLayout()
        {
        }

        private static void ItemsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                var control = bindable as ExtendedStackLayout;
                if (control == null)
                    return;

                // Unsubscribing the old source stops its later changes from editing this layout's
                // children.
                if (oldValue is INotifyCollectionChanged oldObservableCollection)
                {
                    oldObservableCollection.CollectionChanged -= control.OnItemsSourceCollectionChanged;
                }

                if (newValue is INotifyCollectionChanged newObservableCollection)
                {
                    newObservableCollection.CollectionChanged += control.OnItemsSourceCollectionChanged;
                }

                // A null or non-list new value leaves the existing children in place, because this
                // return comes before Clear.
                if (!(newValue is IList newList))
                    return;

                control.Children.Clear();
                foreach (var item in newList)
                {
                    var view = control.ViewFor(item);
                    if (view != null)
                    {
                        var tapper = new TapGestureRecognizer();
                        // The lambda captures item and newList, so the index is looked up at tap
                        // time in the list that was bound when the view was made.
                        tapper.Tapped += (s, e) => control.SendItemTapped(newList.IndexOf(item), item);

                        view.GestureRecognizers.Add(tapper);

                        control.Children.Add(view);
                    }
                }
            }
            catch (Exception ex)
            {
                StorageHelper.SaveLogToDevice("CRASH App:" + ex.StackTrace);
            }
        }

        private void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                // Reset only clears children; nothing is rebuilt here from what the source holds
                // afterwards.
                if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    Children.Clear();
                    return;
                }

                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    var newItems = e.NewItems;
                    if (newItems == null)
                        return;

                    // NewStartingIndex can be -1 when the source reports no position, and then
                    // views are appended. Incrementing the index keeps a batch in order: two items
                    // added at 3 land at 3 and 4.
                    var insertIndex = e.NewStartingIndex;
                    foreach (var item in newItems)
                    {
                        var view = ViewFor(item);
                        if (view != null)
                        {
                            var tapper = new TapGestureRecognizer();
                            tapper.Tapped += (s, args) => SendItemTapped(newItems.IndexOf(item), item);

                            view.GestureRecognizers.Add(tapper);

                            if (insertIndex >= 0 && insertIndex <= Children.Count)
                                Children.Insert(insertIndex++, view);
                            else
                                Children.Add(view);
                        }
                    }
                }
                else if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    // Child positions are taken to match source positions, so the child at
                    // OldStartingIndex is treated as the removed item's view.
                    Children.RemoveAt(e.OldStartingIndex);
                }
                else if (e.Action == NotifyCollectionChangedAction.Replace)
                {
                    // The old view goes first so that the new view can take the same position.
                    Children.RemoveAt(e.OldStartingIndex);

                    var newItems = e.NewItems;
                    if (newItems == null)
                        return;

                    foreach (var item in newItems)
                    {
                        var view = ViewFor(item);
                        if (view != null)
                        {
                            var tapper = new TapGestureRecognizer();
                            tapper.Tapped += (s, args) => SendItemTapped(newItems.IndexOf(item), item);

                            view.GestureRecognizers.Add(tapper);

                            Children.Insert(e.OldStartingIndex, view);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                StorageHelper.SaveLogToDevice("CRASH App:" + ex.StackTrace);
            }
        }

        private View ViewFor(object item)
        {
            View view = null;

            if (ItemTemplate != null)
            {
                var templateObject = ItemTemplate.CreateContent();
                // Template content may be a View or a ViewCell; for a ViewCell, its View is the
                // one used.
                view = templateObject is View
                    ? templateObject as View
                    : (templateObject as ViewCell).View;

                // Template bindings then resolve against the item itself.
                view.BindingContext = item;

                if (CanDragNDrop)
                {
                    PanGestureRecognizer panGesture = new PanGestureRecognizer();
                    panGesture.PanUpdated += Pan_PanUpdated;
                    view.GestureRecognizers.Add(panGesture);
                }
            }

            return view;
        }

        private void Pan_PanUpdated(object sender, PanUpdatedEventArgs e)
        {
            // The cast relies on the sender being the view the pan recognizer was added to.
            View view = (View)sender;
            if (e.StatusType == GestureStatus.Started)
            {
                // Recording the current translation makes running offsets add to where the view
                // already sits.
                _startTranslationX = view.TranslationX;
                _startTranslationY = view.TranslationY;
            }
            else if (e.StatusType == GestureStatus.Running)
            {
                view.TranslationX = _startTranslationX + e.TotalX;
                view.TranslationY = _startTranslationY + e.TotalY;
                _endY = e.TotalY;
            }
            else if (e.StatusType == GestureStatus.Completed)
            {
                view.TranslationX = _startTranslationX + e.TotalX;
                view.TranslationY = _startTranslationY + e.TotalY;

                // Negative offsets are shifted by 30 before the target is found: an _endY of -80
                // becomes -50, while a positive 80 stays 80.
                var endY = _endY < 0 ? _endY + 30 : _endY;

                // positionY is the view's layout Y plus the adjusted drag offset, compared below
                // against each child's Y.
                var positionY = endY + view.Y;

                var primerIndice = Children.IndexOf(view);

                int segundoIndice = 0;
                // The target is the last child whose Y lies above positionY: with children at Y 0,
                // 50 and 100 and positionY 70, it ends at 1. If positionY is at or above every
                // child's Y, it stays 0.
                foreach (View item in Children)
                {
                    if (positionY > item.Y)
                        segundoIndice = Children.IndexOf(item);
                }

                // An empty string is passed when no parameter is set.
                var dragNDropEventArgs = new DragNDropEvenArgs(primerIndice, segundoIndice, ItemDragNDropCommandParameter ?? "");

                // The command runs only when the indices differ; the dragged view's translation is
                // not reset here.
                if (primerIndice != segundoIndice && ItemDragNDropCommand != null && ItemDragNDropCommand.CanExecute(dragNDropEventArgs))
                    ItemDragNDropCommand.Execute(dragNDropEventArgs);
            }
        }

        private void SendItemTapped(int index, object item)
        {
            try
            {
                // An explicit parameter wins over the item, so with none set the tapped item
                // itself is passed.
                var values = ItemTappedCommandParameter ?? item;
                if (ItemTappedCommand != null && ItemTappedCommand.CanExecute(values))
                    ItemTappedCommand.Execute(values);

                // The event args get null as their group, along with the item and index.
                ItemTapped?.Invoke(this, new ItemTappedEventArgs(null, item, index));
            }
            catch (Exception ex)
            {
                StorageHelper.SaveLogToDevice("CRASH App:" + ex.StackTrace);
            }
        }
    }
}
