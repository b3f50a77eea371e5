using Xamarin.Forms;

namespace Evrelor.Effects
{
    /// <summary>
    /// Rounds the corners of the control; resolved as "Evrelor.RoundedEffect" by the platform.
    /// </summary>
    public class RoundedEffect : RoutingEffect
    {
        public RoundedEffect() : base("Evrelor.RoundedEffect")
        {
        }
    }
}
