using Xamarin.Forms;

namespace Evrelor.Effects
{
    /// <summary>
    /// Removes the native border of the control; resolved as "Evrelor.BorderlessEffect" by the
    /// platform, and does nothing where the platform has no such effect.
    /// </summary>
    public class BorderlessEffect : RoutingEffect
    {
        public BorderlessEffect() : base("Evrelor.BorderlessEffect")
        {
        }
    }
}
