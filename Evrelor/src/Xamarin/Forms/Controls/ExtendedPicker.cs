using System.Windows.Input;

namespace Xamarin.Forms.Controls
{
    /// <summary>
    /// A picker that runs Command with the picked item at each change of selection (also when
    /// the binding sets it, or sets the command after it, so the row learns its current item);
    /// DisableEditStatus turns it off. RightImage (an image name) and BorderColor are for the
    /// platform's renderer.
    /// </summary>
    public class ExtendedPicker : Picker
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ExtendedPicker), null,
            propertyChanged: (b, o, n) => ((ExtendedPicker)b).RunCommand());
        public static readonly BindableProperty DisableEditStatusProperty = BindableProperty.Create(nameof(DisableEditStatus), typeof(bool), typeof(ExtendedPicker), false,
            propertyChanged: (b, o, n) => ((ExtendedPicker)b).IsEnabled = !(bool)n);
        public static readonly BindableProperty RightImageProperty = BindableProperty.Create(nameof(RightImage), typeof(string), typeof(ExtendedPicker), null);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(ExtendedPicker), Color.Default);


        /// <summary>
        /// The arrow image drawn at the picker's right end.
        /// </summary>
        public string RightImage
        {
            get => (string)GetValue(RightImageProperty);
            set => SetValue(RightImageProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public bool DisableEditStatus
        {
            get => (bool)GetValue(DisableEditStatusProperty);
            set => SetValue(DisableEditStatusProperty, value);
        }

        public ExtendedPicker()
        {
            SelectedIndexChanged += (s, e) => RunCommand();
        }

        private void RunCommand()
        {
            if (SelectedItem != null && Command?.CanExecute(SelectedItem) == true)
            {
                Command.Execute(SelectedItem);
            }
        }
    }
}
