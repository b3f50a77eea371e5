using System.Windows.Input;

namespace Xamarin.Forms.Controls
{
    /// <summary>
    /// A search bar whose bar (the field's frame and icons) takes BarTintColor, and that runs
    /// TextChangedCommand with the new text each time the text changes.
    /// </summary>
    public class ExtendedSearchBar : SearchBar
    {
        public static readonly BindableProperty BarTintColorProperty = BindableProperty.Create(nameof(BarTintColor), typeof(Color), typeof(ExtendedSearchBar), Color.Default);
        public static readonly BindableProperty TextChangedCommandProperty = BindableProperty.Create(nameof(TextChangedCommand), typeof(ICommand), typeof(ExtendedSearchBar), null);

        public Color BarTintColor
        {
            get => (Color)GetValue(BarTintColorProperty);
            set => SetValue(BarTintColorProperty, value);
        }

        public ICommand TextChangedCommand
        {
            get => (ICommand)GetValue(TextChangedCommandProperty);
            set => SetValue(TextChangedCommandProperty, value);
        }

        public ExtendedSearchBar()
        {
            TextChanged += (s, e) =>
            {
                if (TextChangedCommand?.CanExecute(e.NewTextValue) == true)
                {
                    TextChangedCommand.Execute(e.NewTextValue);
                }
            };
        }
    }
}
