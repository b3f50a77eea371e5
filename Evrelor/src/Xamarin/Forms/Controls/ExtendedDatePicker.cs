using System;

namespace Xamarin.Forms.Controls
{
    /// <summary>
    /// Date picker that runs a bindable command when it loses the focus (once a date is picked),
    /// as ExtendedTimePicker does. Exceptions from the command are logged to the device.
    /// </summary>
    public class ExtendedDatePicker : DatePicker
    {
        public static readonly BindableProperty UnFocusedCommandProperty = BindableProperty.Create(propertyName: nameof(UnFocusedCommand), returnType: typeof(System.Windows.Input.ICommand), declaringType: typeof(ExtendedDatePicker), defaultValue: null);

        public System.Windows.Input.ICommand UnFocusedCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(UnFocusedCommandProperty); }
            set { SetValue(UnFocusedCommandProperty, value); }
        }

        public ExtendedDatePicker()
        {
            Unfocused += ExtendedDatePicker_Unfocused;
        }

        void ExtendedDatePicker_Unfocused(object sender, FocusEventArgs e)
        {
            try
            {
                if (UnFocusedCommand != null && UnFocusedCommand.CanExecute(e.IsFocused))
                    UnFocusedCommand.Execute(e.IsFocused);
            }
            catch (Exception ex)
            {
                Evrelor.Helpers.StorageHelper.SaveLogToDevice("CRASH App:" + ex.StackTrace);
            }
        }
    }
}
