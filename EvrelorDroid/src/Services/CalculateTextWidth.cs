using Evrelor.Droid.Services;
using Evrelor.IServices;

[assembly: Xamarin.Forms.Dependency(typeof(CalculateTextWidth))]
namespace Evrelor.Droid.Services
{
    /// <summary>
    /// Width of a text in the workspace entry's 18 sp font, from the font's average character
    /// width.
    /// </summary>
    public class CalculateTextWidth : ICalculateTextWidth
    {
        const double FontSize = 18;
        const double AverageCharWidth = 0.55;

        public double calculateWidth(string text)
        {
            return (text ?? string.Empty).Length * FontSize * AverageCharWidth;
        }
    }
}
