/*
 * Shows one of two images for a bound on/off value and flips that value on tap. Changes to
 * IsToggled, CheckedImage or UnCheckedImage all run Draw, which picks Source from the current
 * state, so the image is right in whatever order the properties are set. The tap handler, added in
 * the constructor, ignores taps while disabled, then toggles, raises Toggled and runs Command.
 */
using System;
using System.Windows.Input;

namespace Xamarin.Forms.Controls
{
    /// <summary>
    /// A check box drawn with two images: CheckedImage while IsToggled, UnCheckedImage otherwise.
    /// A tap (when enabled) flips IsToggled, raises Toggled and runs Command with CommandParameter.
    /// </summary>
    public class ToggleBox : Image
    {
        /// <summary>
        /// TwoWay by default, so the value a tap sets flows back to a bound view-model property.
        /// </summary>
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(ToggleBox), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((ToggleBox)b).Draw());
        public static readonly BindableProperty CheckedImageProperty = BindableProperty.Create(nameof(CheckedImage), typeof(ImageSource), typeof(ToggleBox), null, propertyChanged: (b, o, n) => ((ToggleBox)b).Draw());
        public static readonly BindableProperty UnCheckedImageProperty = BindableProperty.Create(nameof(UnCheckedImage), typeof(ImageSource), typeof(ToggleBox), null, propertyChanged: (b, o, n) => ((ToggleBox)b).Draw());
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ToggleBox), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(ToggleBox), null);

        public event EventHandler<ToggledEventArgs> Toggled;

        public bool IsToggled
        {
            get => (bool)GetValue(IsToggledProperty);
            set => SetValue(IsToggledProperty, value);
        }

        public ImageSource CheckedImage
        {
            get => (ImageSource)GetValue(CheckedImageProperty);
            set => SetValue(CheckedImageProperty, value);
        }

        public ImageSource UnCheckedImage
        {
            get => (ImageSource)GetValue(UnCheckedImageProperty);
            set => SetValue(UnCheckedImageProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public ToggleBox()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                if (!IsEnabled)
                {
                    return;
                }
                // Setting IsToggled runs Draw through the property-changed callback, so the image
                // swaps before Toggled is raised, and the event and the command both see the new
                // value.
                IsToggled = !IsToggled;
                Toggled?.Invoke(this, new ToggledEventArgs(IsToggled));
                // A null Command, or one whose CanExecute is false, is skipped; the toggle and the
                // event still happen.
                if (Command?.CanExecute(CommandParameter) == true)
                {
                    Command.Execute(CommandParameter);
                }
            };
            GestureRecognizers.Add(tap);
        }

        void Draw()
        {
            // If the image for the current state is null, the control shows nothing.
            Source = IsToggled ? CheckedImage : UnCheckedImage;
        }
    }
}
