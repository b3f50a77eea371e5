/*
 * Extends the Xamarin.Forms time picker with bindable commands and a border color, so a view model
 * can react to focus changes without code-behind. The constructor calls Init, which subscribes the
 * focus handlers. Each handler picks the bound parameter, or the event's own value when none is
 * bound, then checks CanExecute and runs Execute. An exception from a command is written to the
 * device log and not rethrown, so it does not escape the focus event.
 */
using System;
namespace Xamarin.Forms.Controls
{
    public class ExtendedTimePicker : TimePicker
    {
        public static readonly BindableProperty DateSelectedCommandProperty = BindableProperty.Create(propertyName: nameof(DateSelectedCommand), returnType: typeof(System.Windows.Input.ICommand), declaringType: typeof(ExtendedTimePicker), defaultValue: null);

        public System.Windows.Input.ICommand DateSelectedCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(DateSelectedCommandProperty); }
            set { SetValue(DateSelectedCommandProperty, value); }
        }

        public static readonly BindableProperty DateSelectedCommandParameterProperty = BindableProperty.Create(propertyName: nameof(DateSelectedCommandParameter), returnType: typeof(object), declaringType: typeof(ExtendedTimePicker), defaultValue: null);

        public object DateSelectedCommandParameter
        {
            get { return GetValue(DateSelectedCommandParameterProperty); }
            set { SetValue(DateSelectedCommandParameterProperty, value); }
        }

        /// <summary>
        /// Command run when the picker gains focus. It is null by default, and while it is null the
        /// focus handler does nothing.
        /// </summary>
        public static readonly BindableProperty FocusedCommandProperty = BindableProperty.Create(propertyName: nameof(FocusedCommand), returnType: typeof(System.Windows.Input.ICommand), declaringType: typeof(ExtendedTimePicker), defaultValue: null);

        public System.Windows.Input.ICommand FocusedCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(FocusedCommandProperty); }
            set { SetValue(FocusedCommandProperty, value); }
        }

        /// <summary>
        /// Optional argument for FocusedCommand. When it is left null, the handler passes the
        /// event's IsFocused flag instead.
        /// </summary>
        public static readonly BindableProperty FocusedCommandParameterProperty = BindableProperty.Create(propertyName: nameof(FocusedCommandParameter), returnType: typeof(object), declaringType: typeof(ExtendedTimePicker), defaultValue: null);

        public object FocusedCommandParameter
        {
            get { return GetValue(FocusedCommandParameterProperty); }
            set { SetValue(FocusedCommandParameterProperty, value); }
        }

        /// <summary>
        /// Command run when the picker loses focus, with the same null handling as FocusedCommand.
        /// </summary>
        public static readonly BindableProperty UnFocusedCommandProperty = BindableProperty.Create(propertyName: nameof(UnFocusedCommand), returnType: typeof(System.Windows.Input.ICommand), declaringType: typeof(ExtendedTimePicker), defaultValue: null);

        public System.Windows.Input.ICommand UnFocusedCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(UnFocusedCommandProperty); }
            set { SetValue(UnFocusedCommandProperty, value); }
        }

        public static readonly BindableProperty UnFocusedCommandParameterProperty = BindableProperty.Create(propertyName: nameof(UnFocusedCommandParameter), returnType: typeof(object), declaringType: typeof(ExtendedTimePicker), defaultValue: null);

        public object UnFocusedCommandParameter
        {
            get { return GetValue(UnFocusedCommandParameterProperty); }
            set { SetValue(UnFocusedCommandParameterProperty, value); }
        }

        /// <summary>
        /// Bindable border color, which is Gray unless it is set.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(propertyName: nameof(BorderColor), returnType: typeof(Color), declaringType: typeof(ExtendedTimePicker), defaultValue: Color.Gray);
        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public ExtendedTimePicker()
        {
            Init();
        }

        /// <summary>
        /// Subscribes the focus handlers. It is called only from the constructor, so each instance
        /// attaches them once.
        /// </summary>
        void Init()
        {
            Focused += ExtendedDatePicker_Focused;
            Unfocused += ExtendedDatePicker_Unfocused;
        }

        void ExtendedDatePicker_Focused(object sender, FocusEventArgs e)
        {
            try
            {
                // A bound parameter takes precedence. Otherwise the boxed IsFocused value is
                // passed, which is true for a Focused event, so a command with no parameter
                // receives true here.
                var whichPropertyToPass = FocusedCommandParameter ?? e.IsFocused;
                if (FocusedCommand != null && FocusedCommand.CanExecute(whichPropertyToPass))
                    FocusedCommand.Execute(whichPropertyToPass);
            }
            catch (Exception ex)
            {
                // Only the stack trace is logged, after a crash prefix. The exception message is
                // left out, and the exception goes no further.
                Evrelor.Helpers.StorageHelper.SaveLogToDevice("CRASH App:" + ex.StackTrace);
            }
        }

        void ExtendedDatePicker_Unfocused(object sender, FocusEventArgs e)
        {
            try
            {
                // Uses the same choice as the focus handler. With no UnFocusedCommandParameter
                // bound, the command receives IsFocused, which is false when focus is lost.
                var whichPropertyToPass = UnFocusedCommandParameter ?? e.IsFocused;
                if (UnFocusedCommand != null && UnFocusedCommand.CanExecute(whichPropertyToPass))
                    UnFocusedCommand.Execute(whichPropertyToPass);
            }
            catch (Exception ex)
            {
                Evrelor.Helpers.StorageHelper.SaveLogToDevice("CRASH App:" + ex.StackTrace);
            }
        }
     
        void ExtendedDatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            try
            {

                var whichPropertyToPass = DateSelectedCommandParameter ?? e.NewDate;
                if (DateSelectedCommand != null && DateSelectedCommand.CanExecute(whichPropertyToPass))
                    DateSelectedCommand.Execute(whichPropertyToPass);
            }
            catch (Exception ex)
            {
                Evrelor.Helpers.StorageHelper.SaveLogToDevice("CRASH App:" + ex.StackTrace);
            }
        }
    }
}
