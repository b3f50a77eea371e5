using Xamarin.Forms;

namespace Evrelor.Effects
{
    /// <summary>
    /// Draws a line under the control; resolved as "Evrelor.BottomLineEffect" by the platform,
    /// and does nothing where the platform has no such effect.
    /// </summary>
    public class BottomLineEffect : RoutingEffect
    {
        public BottomLineEffect() : base("Evrelor.BottomLineEffect")
        {
        }
    }
}
