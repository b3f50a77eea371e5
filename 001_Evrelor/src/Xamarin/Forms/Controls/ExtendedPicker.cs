using System.Windows.Input;

namespace Xamarin.Forms.Controls
{
    /// <summary>
    /// A picker that runs Command with the picked item; RightImage (an image name) and BorderColor
    /// are for the platform's renderer.
    /// </summary>
    public class ExtendedPicker : Picker
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ExtendedPicker), null);
        public static readonly BindableProperty RightImageProperty = BindableProperty.Create(nameof(RightImage), typeof(string), typeof(ExtendedPicker), null);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(ExtendedPicker), Color.Default);

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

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

        public ExtendedPicker()
        {
            SelectedIndexChanged += (s, e) =>
            {
                if (Command?.CanExecute(SelectedItem) == true)
                {
                    Command.Execute(SelectedItem);
                }
            };
        }
    }
}
