using System.IO;
using System.Threading.Tasks;
using Plugin.Media;
using Plugin.Media.Abstractions;

namespace Evrelor.Helpers
{
    /// <summary>
    /// The device's camera.
    /// </summary>
    public static class PhotoHelper
    {
        /// <summary>
        /// Opens the camera; the picture taken, or null when the user cancels.
        /// </summary>
        public static async Task<Stream> TakePhotoStreamAsync()
        {
            await CrossMedia.Current.Initialize();
            var photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions());
            return photo?.GetStream();
        }
    }
}
