// Stand-in for Xamarin.Forms.Maps' Pin and PinType (not served here): only the members Evrelor
// calls. A tap on the pin (SendTap, from the launcher's screen) raises Clicked.
using System;

namespace Xamarin.Forms.Maps
{
    /// <summary>The kind of place a pin marks.</summary>
    public enum PinType
    {
        Generic,
        Place,
        SavedPin,
        SearchResult,
    }

    /// <summary>A marker at a position, with a label and an address.</summary>
    public class Pin : Element
    {
        public static readonly BindableProperty LabelProperty = BindableProperty.Create(
            nameof(Label), typeof(string), typeof(Pin), default(string));

        public static readonly BindableProperty AddressProperty = BindableProperty.Create(
            nameof(Address), typeof(string), typeof(Pin), default(string));

        public static readonly BindableProperty PositionProperty = BindableProperty.Create(
            nameof(Position), typeof(Position), typeof(Pin), default(Position));

        public static readonly BindableProperty TypeProperty = BindableProperty.Create(
            nameof(Type), typeof(PinType), typeof(Pin), PinType.Generic);

        /// <summary>Raised when the user taps the pin.</summary>
        public event EventHandler Clicked;

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public string Address
        {
            get => (string)GetValue(AddressProperty);
            set => SetValue(AddressProperty, value);
        }

        public Position Position
        {
            get => (Position)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public PinType Type
        {
            get => (PinType)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        /// <summary>A tap on the pin: raises Clicked; false when nothing handles it.</summary>
        public bool SendTap()
        {
            var handler = Clicked;
            handler?.Invoke(this, EventArgs.Empty);
            return handler != null;
        }
    }
}
