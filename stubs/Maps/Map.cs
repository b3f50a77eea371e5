// Stand-in for Xamarin.Forms.Maps' Map (not served here): only the members Evrelor calls. The map
// is a Xamarin.Forms view that keeps its pins and the region it was moved to; the launcher's
// screen lists the pins, and a tap on one raises its Clicked.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    /// <summary>A map with pins, optionally showing the user's position.</summary>
    public class Map : View
    {
        public static readonly BindableProperty IsShowingUserProperty = BindableProperty.Create(
            nameof(IsShowingUser), typeof(bool), typeof(Map), false);

        readonly ObservableCollection<Pin> pins = new ObservableCollection<Pin>();

        /// <summary>The pins shown, in the order they were added.</summary>
        public IList<Pin> Pins => pins;

        /// <summary>Whether the user's own position is drawn on the map.</summary>
        public bool IsShowingUser
        {
            get => (bool)GetValue(IsShowingUserProperty);
            set => SetValue(IsShowingUserProperty, value);
        }

        /// <summary>The region last given to MoveToRegion; null until then.</summary>
        public MapSpan VisibleRegion { get; private set; }

        /// <summary>Centres the map on the region.</summary>
        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan;
            OnPropertyChanged(nameof(VisibleRegion));
        }
    }
}
