/*
 * Turns focus changes into command calls. Each Focused event runs OnFocusedCommand and each
 * Unfocused event runs OnUnFocusedCommand, both with a null parameter and only when
 * CanExecute(null) returns true. BorderColor and CornerRadius only hold values for a renderer;
 * nothing in this class draws them.
 */
using System.Windows.Input;

namespace Xamarin.Forms.Controls
{
    /// <summary>
    /// An entry that runs OnFocusedCommand when it gets the focus and OnUnFocusedCommand when it
    /// loses it; with CanFocus off it gives the focus straight back, so it only opens what the
    /// command opens (a look-up) and takes no typing.
    /// </summary>
    public class ExtendedEntry : Entry
    {
        /// <summary>
        /// CanFocus defaults to true, so the entry behaves normally unless a page turns it off.
        /// </summary>
        public static readonly BindableProperty CanFocusProperty = BindableProperty.Create(nameof(CanFocus), typeof(bool), typeof(ExtendedEntry), true);
        public static readonly BindableProperty OnFocusedCommandProperty = BindableProperty.Create(nameof(OnFocusedCommand), typeof(ICommand), typeof(ExtendedEntry), null);
        public static readonly BindableProperty OnUnFocusedCommandProperty = BindableProperty.Create(nameof(OnUnFocusedCommand), typeof(ICommand), typeof(ExtendedEntry), null);

        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(ExtendedEntry), Color.Default);
        /// <summary>
        /// CornerRadius here is an int with a default of 0, unlike BorderEntry's double.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(int), typeof(ExtendedEntry), 0);

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public int CornerRadius
        {
            get => (int)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public bool CanFocus
        {
            get => (bool)GetValue(CanFocusProperty);
            set => SetValue(CanFocusProperty, value);
        }

        public ICommand OnFocusedCommand
        {
            get => (ICommand)GetValue(OnFocusedCommandProperty);
            set => SetValue(OnFocusedCommandProperty, value);
        }

        public ICommand OnUnFocusedCommand
        {
            get => (ICommand)GetValue(OnUnFocusedCommandProperty);
            set => SetValue(OnUnFocusedCommandProperty, value);
        }

        public ExtendedEntry()
        {
            Focused += (s, e) =>
            {
                // The focus is dropped first and the focus command still runs afterwards, so
                // refusing focus does not stop the command from firing.
                if (!CanFocus)
                {
                    Unfocus();
                }
                // The == true test skips a null command and a false CanExecute in one check.
                if (OnFocusedCommand?.CanExecute(null) == true)
                {
                    OnFocusedCommand.Execute(null);
                }
            };
            Unfocused += (s, e) =>
            {
                if (OnUnFocusedCommand?.CanExecute(null) == true)
                {
                    OnUnFocusedCommand.Execute(null);
                }
            };
        }
    }
}
