using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Evrelor.Helpers
{
    /// <summary>
    /// The camera permission, which the scans need.
    /// </summary>
    public static class CameraHelper
    {
        /// <summary>
        /// Asks for the camera permission when needed; true once it is granted.
        /// </summary>
        public static async Task<bool> CheckCameraPermission()
        {
            var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
            if (status != PermissionStatus.Granted)
            {
                status = await Permissions.RequestAsync<Permissions.Camera>();
            }
            return status == PermissionStatus.Granted;
        }
    }
}
