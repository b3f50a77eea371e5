/*
 * Shows an intervention's status as one of six images and turns a tap into a command call. Every
 * status and image property redraws when it changes, so Source always matches the latest values
 * whatever order a binding sets them in. HideStatus changes only IsVisible and leaves Source
 * alone. The tap handler and Draw both read LockStatus, so the same value that picks a lock image
 * also blocks the command.
 */
using System.Windows.Input;
using Evrelor.Models;
using Xamarin.Forms;

namespace Evrelor.Views.Interventions
{
    /// <summary>
    /// An intervention's status as an image: done (CheckedImage), in progress
    /// (IndeterminateImage, when HasIndeterminate) or not done (UnCheckedImage), each with its lock
    /// variant when LockStatus is 1, as the Android widget draws it. HideStatus hides it. A tap runs
    /// Command with CommandParameter unless the status is locked.
    /// </summary>
    public class InterventionStatusView : Image
    {
        /// <summary>
        /// Draw runs only when a value changes, so setting a property to its default (0, false or
        /// null) does not redraw; Source stays unset until some status or image value differs from
        /// its default.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(int), typeof(InterventionStatusView), 0, propertyChanged: (b, o, n) => ((InterventionStatusView)b).Draw());
        public static readonly BindableProperty HasIndeterminateProperty = BindableProperty.Create(nameof(HasIndeterminate), typeof(bool), typeof(InterventionStatusView), false, propertyChanged: (b, o, n) => ((InterventionStatusView)b).Draw());
        public static readonly BindableProperty LockStatusProperty = BindableProperty.Create(nameof(LockStatus), typeof(int), typeof(InterventionStatusView), 0, propertyChanged: (b, o, n) => ((InterventionStatusView)b).Draw());
        /// <summary>
        /// Unlike the others this does not call Draw: hiding keeps the current image, and showing
        /// again needs no redraw.
        /// </summary>
        public static readonly BindableProperty HideStatusProperty = BindableProperty.Create(nameof(HideStatus), typeof(bool), typeof(InterventionStatusView), false, propertyChanged: (b, o, n) => ((InterventionStatusView)b).IsVisible = !(bool)n);
        public static readonly BindableProperty CheckedImageProperty = BindableProperty.Create(nameof(CheckedImage), typeof(ImageSource), typeof(InterventionStatusView), null, propertyChanged: (b, o, n) => ((InterventionStatusView)b).Draw());
        public static readonly BindableProperty CheckedLockImageProperty = BindableProperty.Create(nameof(CheckedLockImage), typeof(ImageSource), typeof(InterventionStatusView), null, propertyChanged: (b, o, n) => ((InterventionStatusView)b).Draw());
        public static readonly BindableProperty UnCheckedImageProperty = BindableProperty.Create(nameof(UnCheckedImage), typeof(ImageSource), typeof(InterventionStatusView), null, propertyChanged: (b, o, n) => ((InterventionStatusView)b).Draw());
        public static readonly BindableProperty UnCheckedLockImageProperty = BindableProperty.Create(nameof(UnCheckedLockImage), typeof(ImageSource), typeof(InterventionStatusView), null, propertyChanged: (b, o, n) => ((InterventionStatusView)b).Draw());
        public static readonly BindableProperty IndeterminateImageProperty = BindableProperty.Create(nameof(IndeterminateImage), typeof(ImageSource), typeof(InterventionStatusView), null, propertyChanged: (b, o, n) => ((InterventionStatusView)b).Draw());
        public static readonly BindableProperty IndeterminateLockImageProperty = BindableProperty.Create(nameof(IndeterminateLockImage), typeof(ImageSource), typeof(InterventionStatusView), null, propertyChanged: (b, o, n) => ((InterventionStatusView)b).Draw());
        /// <summary>
        /// Neither the command nor its parameter redraws the view; they are read only when a tap
        /// arrives.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(InterventionStatusView), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(InterventionStatusView), null);

        /// <summary>
        /// The intervention's IsDone (TodoItemStatus).
        /// </summary>
        public int IsChecked
        {
            get => (int)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public bool HasIndeterminate
        {
            get => (bool)GetValue(HasIndeterminateProperty);
            set => SetValue(HasIndeterminateProperty, value);
        }

        /// <summary>
        /// The intervention's IntLock: 1 is locked.
        /// </summary>
        public int LockStatus
        {
            get => (int)GetValue(LockStatusProperty);
            set => SetValue(LockStatusProperty, value);
        }

        public bool HideStatus
        {
            get => (bool)GetValue(HideStatusProperty);
            set => SetValue(HideStatusProperty, value);
        }

        public ImageSource CheckedImage
        {
            get => (ImageSource)GetValue(CheckedImageProperty);
            set => SetValue(CheckedImageProperty, value);
        }

        public ImageSource CheckedLockImage
        {
            get => (ImageSource)GetValue(CheckedLockImageProperty);
            set => SetValue(CheckedLockImageProperty, value);
        }

        public ImageSource UnCheckedImage
        {
            get => (ImageSource)GetValue(UnCheckedImageProperty);
            set => SetValue(UnCheckedImageProperty, value);
        }

        public ImageSource UnCheckedLockImage
        {
            get => (ImageSource)GetValue(UnCheckedLockImageProperty);
            set => SetValue(UnCheckedLockImageProperty, value);
        }

        public ImageSource IndeterminateImage
        {
            get => (ImageSource)GetValue(IndeterminateImageProperty);
            set => SetValue(IndeterminateImageProperty, value);
        }

        public ImageSource IndeterminateLockImage
        {
            get => (ImageSource)GetValue(IndeterminateLockImageProperty);
            set => SetValue(IndeterminateLockImageProperty, value);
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

        public InterventionStatusView()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                // Only a LockStatus of exactly 1 blocks the tap; 0, 2 or any other value lets it
                // through. With no Command the null-conditional gives null, which is not true, so
                // nothing runs.
                if (LockStatus != 1 && Command?.CanExecute(CommandParameter) == true)
                {
                    Command.Execute(CommandParameter);
                }
            };
            GestureRecognizers.Add(tap);
        }

        void Draw()
        {
            // Lock is the same exact test on 1 as the tap handler, so a locked image and a blocked
            // tap always go together.
            var locked = LockStatus == 1;
            // The int is cast to the enum without a range check, so a value matching no member
            // reaches the default branch.
            switch ((TodoItemStatus)IsChecked)
            {
                case TodoItemStatus.Done:
                    Source = locked ? CheckedLockImage : CheckedImage;
                    break;
                // WillBeDone shows the indeterminate image only when HasIndeterminate is true;
                // otherwise it falls through to the unchecked images. For example, IsChecked =
                // WillBeDone, HasIndeterminate = false and LockStatus = 1 give UnCheckedLockImage.
                case TodoItemStatus.WillBeDone when HasIndeterminate:
                    Source = locked ? IndeterminateLockImage : IndeterminateImage;
                    break;
                // If the chosen image property is null, Source becomes null and no image shows.
                default:
                    Source = locked ? UnCheckedLockImage : UnCheckedImage;
                    break;
            }
        }
    }
}
