// Stand-in for Plugin.Connectivity, Plugin.Permissions (shared part), Plugin.Media and Plugin.Messaging
// (not served here): only the members Evrelor calls. Internet is on unless EVRELOR_OFFLINE=1; the user
// grants every permission; the camera takes the picture the screen names; the device has a mail app.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }
}

namespace Plugin.Connectivity
{
    using Plugin.Connectivity.Abstractions;

    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new DeviceConnectivity();
    }

    sealed class DeviceConnectivity : IConnectivity
    {
        /// <summary>
        /// Read at each call, so the launcher can switch the network off and on.
        /// </summary>
        public bool IsConnected => Environment.GetEnvironmentVariable("EVRELOR_OFFLINE") != "1";
    }
}

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Unknown,
        Photos,
        Storage
    }

    public enum PermissionStatus
    {
        Denied,
        Disabled,
        Granted,
        Restricted,
        Unknown
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);

        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }
}

namespace Plugin.Permissions
{
    using Plugin.Permissions.Abstractions;

    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new GrantingPermissions();
    }

    sealed class GrantingPermissions : IPermissions
    {
        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Task.FromResult(PermissionStatus.Granted);

        /// <summary>
        /// One answer per requested permission.
        /// </summary>
        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var results = new Dictionary<Permission, PermissionStatus>();
            foreach (var permission in permissions ?? new Permission[0])
            {
                results[permission] = PermissionStatus.Granted;
            }
            return Task.FromResult(results);
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        Task<bool> Initialize();

        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }

    public class StoreCameraMediaOptions
    {
    }

    /// <summary>
    /// A photo the camera took: its file and its content.
    /// </summary>
    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public System.IO.Stream GetStream() => System.IO.File.OpenRead(Path);
    }
}

namespace Plugin.Media
{
    using Plugin.Media.Abstractions;

    public static class CrossMedia
    {
        public static IMedia Current { get; } = new DeviceMedia();

        /// <summary>
        /// The picture the camera takes at the next capture (the screen's photo command); none: the
        /// user cancels the camera. Used once.
        /// </summary>
        public static string NextPhoto { get; set; }
    }

    sealed class DeviceMedia : IMedia
    {
        /// <summary>
        /// Nothing to prepare here (the camera and gallery need no set-up); always ready.
        /// </summary>
        public Task<bool> Initialize() => Task.FromResult(true);

        /// <summary>
        /// The camera takes the picture named by CrossMedia.NextPhoto; null when the user cancels.
        /// </summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            var path = CrossMedia.NextPhoto;
            CrossMedia.NextPhoto = null;
            return Task.FromResult(string.IsNullOrEmpty(path) ? null : new MediaFile(path));
        }
    }
}

namespace Plugin.Messaging
{
    public interface IEmailTask
    {
        bool CanSendEmail { get; }
    }

    public interface IMessaging
    {
        IEmailTask EmailMessenger { get; }
    }

    public static class CrossMessaging
    {
        public static IMessaging Current { get; } = new DeviceMessaging();
    }

    sealed class DeviceMessaging : IMessaging, IEmailTask
    {
        public IEmailTask EmailMessenger => this;

        /// <summary>
        /// The device has a mail app (mailto: links open, see Xamarin.Essentials Launcher).
        /// </summary>
        public bool CanSendEmail => true;
    }
}
