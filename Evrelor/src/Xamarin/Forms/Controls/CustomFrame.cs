/*
 * A Frame that hides the base CornerRadius with its own bindable CornerRadius struct property, and
 * whose constructor clears the base radius, padding and shadow.
 */
using Xamarin.Forms;

namespace Xamarin.Forms.Controls
{
    public class CustomFrame : Frame
    {
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(propertyName: "CustomFrame",
                returnType: typeof(CornerRadius),
                declaringType: typeof(CustomFrame),
                defaultValue: null);

        public new CornerRadius CornerRadius
        {
            get => (CornerRadius) GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }


        public CustomFrame()
        {
            // This sets the Frame's own float radius, which the new property does not touch.
            base.CornerRadius = 0;
            Padding = 0;
            HasShadow = false;
        }
    }
}
