/*
 * Checks the position on every Scrolled event and runs the bound command, with a null parameter,
 * once the view is at its bottom.
 */
using System.Windows.Input;

namespace Xamarin.Forms.Controls
{
    /// <summary>
    /// A scroll view that runs LoadMoreScrolledBottomCommand when it is scrolled to its bottom.
    /// </summary>
    public class ExtendedcrollView : ScrollView
    {
        public static readonly BindableProperty LoadMoreScrolledBottomCommandProperty = BindableProperty.Create(nameof(LoadMoreScrolledBottomCommand), typeof(ICommand), typeof(ExtendedcrollView), null);

        public ICommand LoadMoreScrolledBottomCommand
        {
            get => (ICommand)GetValue(LoadMoreScrolledBottomCommandProperty);
            set => SetValue(LoadMoreScrolledBottomCommandProperty, value);
        }

        public ExtendedcrollView()
        {
            Scrolled += (s, e) =>
            {
                // At the bottom, ScrollY reaches ContentSize.Height - Height, for example 1200 -
                // 800 = 400. Each further Scrolled event there runs the command again, so the
                // command's CanExecute is the only guard against repeats.
                if (ScrollY >= ContentSize.Height - Height && LoadMoreScrolledBottomCommand?.CanExecute(null) == true)
                {
                    LoadMoreScrolledBottomCommand.Execute(null);
                }
            };
        }
    }
}
