/*
 * Hooks ItemAppearing and ItemTapped in the constructor and forwards both to bound commands,
 * passing the row's item itself as the parameter. Paging works only when ItemsSource is an IList,
 * because the row's position is found with IndexOf.
 */
using System.Collections;
using System.Windows.Input;

namespace Xamarin.Forms.Controls
{
    /// <summary>
    /// A ListView that asks for more rows: with CanLoadMore, a row showing within
    /// LoadPositionOffset rows of the end runs LoadMoreCommand with that row's item. A tapped row
    /// runs ItemTappedCommand with its item.
    /// </summary>
    public class ExtendedListView : ListView
    {
        public static readonly BindableProperty CanLoadMoreProperty = BindableProperty.Create(nameof(CanLoadMore), typeof(bool), typeof(ExtendedListView), false);
        public static readonly BindableProperty LoadMoreCommandProperty = BindableProperty.Create(nameof(LoadMoreCommand), typeof(ICommand), typeof(ExtendedListView), null);
        /// <summary>
        /// The default of 0 means only the very last row starts a load.
        /// </summary>
        public static readonly BindableProperty LoadPositionOffsetProperty = BindableProperty.Create(nameof(LoadPositionOffset), typeof(int), typeof(ExtendedListView), 0);
        public static readonly BindableProperty ItemTappedCommandProperty = BindableProperty.Create(nameof(ItemTappedCommand), typeof(ICommand), typeof(ExtendedListView), null);

        public bool CanLoadMore
        {
            get => (bool)GetValue(CanLoadMoreProperty);
            set => SetValue(CanLoadMoreProperty, value);
        }

        public ICommand LoadMoreCommand
        {
            get => (ICommand)GetValue(LoadMoreCommandProperty);
            set => SetValue(LoadMoreCommandProperty, value);
        }

        public int LoadPositionOffset
        {
            get => (int)GetValue(LoadPositionOffsetProperty);
            set => SetValue(LoadPositionOffsetProperty, value);
        }

        public ICommand ItemTappedCommand
        {
            get => (ICommand)GetValue(ItemTappedCommandProperty);
            set => SetValue(ItemTappedCommandProperty, value);
        }

        public ExtendedListView()
        {
            ItemAppearing += OnItemAppearing;
            ItemTapped += OnItemTapped;
        }

        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (ItemTappedCommand?.CanExecute(e.Item) == true)
            {
                ItemTappedCommand.Execute(e.Item);
            }
        }

        void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // Paging turned off, no command, a source that is not a list, or a null item each end
            // the handler here without loading.
            if (!CanLoadMore || LoadMoreCommand == null || !(ItemsSource is IList items) || e.Item == null)
            {
                return;
            }
            var index = items.IndexOf(e.Item);
            // Fires when the row lies within the offset of the end. With 20 items and an offset of
            // 3 the bound is 20 - 1 - 3 = 16, so rows 16 to 19 load more. With 2 items the bound
            // is -2, so any found row loads. index >= 0 drops items that are not in the list.
            // Every qualifying row that appears runs the command again, so CanExecute is the only
            // guard against repeated loads.
            if (index >= 0 && index >= items.Count - 1 - LoadPositionOffset && LoadMoreCommand.CanExecute(e.Item))
            {
                LoadMoreCommand.Execute(e.Item);
            }
        }
    }
}
