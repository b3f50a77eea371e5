// Stand-in for Xamarin.Essentials AppInfo, DeviceInfo, Connectivity, FileSystem, MainThread and
// Permissions (the served netstandard build throws): only the members Evrelor calls. The device is an
// Android 13 phone (EVRELOR_ANDROID names another version); Internet (on Wi-Fi) is on unless EVRELOR_OFFLINE=1; permissions are granted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using StandIns;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        /// <summary>
        /// The app's assembly (the entry assembly until the Forms application exists).
        /// </summary>
        static Assembly AppAssembly => Xamarin.Forms.Application.Current?.GetType().Assembly ?? Assembly.GetEntryAssembly();

        public static string Name =>
            AppAssembly?.GetCustomAttribute<AssemblyTitleAttribute>()?.Title ?? AppAssembly?.GetName().Name;

        /// <summary>
        /// The package of the AndroidManifest.xml the Android head puts beside the app's assemblies
        /// (the assembly's name without one).
        /// </summary>
        public static string PackageName
        {
            get
            {
                var manifest = AppAssembly == null ? null : Path.Combine(Path.GetDirectoryName(AppAssembly.Location), "AndroidManifest.xml");
                return manifest != null && File.Exists(manifest) ? (string)XDocument.Load(manifest).Root.Attribute("package") : AppAssembly?.GetName().Name;
            }
        }

        public static string VersionString
        {
            get
            {
                var informational = AppAssembly?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
                if (!string.IsNullOrEmpty(informational))
                {
                    // Drop build metadata such as "+<commit>".
                    return informational.Split('+')[0];
                }
                return AppAssembly?.GetName().Version?.ToString(3);
            }
        }
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;

        /// <summary>
        /// Android 13 (API 33, Tiramisu), or the version EVRELOR_ANDROID names (the launcher's
        /// --android), as the Android stand-in reports.
        /// </summary>
        public static Version Version => new Version(int.TryParse(Environment.GetEnvironmentVariable("EVRELOR_ANDROID"), out var major) ? major : 13, 0);

        public static DeviceIdiom Idiom => DeviceIdiom.Phone;
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;

        DevicePlatform(string name)
        {
            this.name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public static DevicePlatform UWP { get; } = new DevicePlatform("UWP");

        public static DevicePlatform Unknown { get; } = new DevicePlatform("Unknown");

        public bool Equals(DevicePlatform other) => string.Equals(name, other.name);

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => name?.GetHashCode() ?? 0;

        public override string ToString() => name ?? string.Empty;

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public readonly struct DeviceIdiom : IEquatable<DeviceIdiom>
    {
        readonly string name;

        DeviceIdiom(string name)
        {
            this.name = name;
        }

        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");

        public static DeviceIdiom Tablet { get; } = new DeviceIdiom("Tablet");

        public static DeviceIdiom Unknown { get; } = new DeviceIdiom("Unknown");

        public bool Equals(DeviceIdiom other) => string.Equals(name, other.name);

        public override bool Equals(object obj) => obj is DeviceIdiom other && Equals(other);

        public override int GetHashCode() => name?.GetHashCode() ?? 0;

        public override string ToString() => name ?? string.Empty;

        public static bool operator ==(DeviceIdiom left, DeviceIdiom right) => left.Equals(right);

        public static bool operator !=(DeviceIdiom left, DeviceIdiom right) => !left.Equals(right);
    }

    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public enum ConnectionProfile
    {
        Unknown,
        Bluetooth,
        Cellular,
        Ethernet,
        WiFi
    }

    public static class Connectivity
    {
        /// <summary>
        /// Internet unless EVRELOR_OFFLINE=1 (read at each call).
        /// </summary>
        public static NetworkAccess NetworkAccess =>
            Environment.GetEnvironmentVariable("EVRELOR_OFFLINE") == "1" ? NetworkAccess.None : NetworkAccess.Internet;

        /// <summary>
        /// The networks the device is on: Wi-Fi while it has Internet, none offline.
        /// </summary>
        public static IEnumerable<ConnectionProfile> ConnectionProfiles =>
            NetworkAccess == NetworkAccess.None ? new ConnectionProfile[0] : new[] { ConnectionProfile.WiFi };
    }

    public static class FileSystem
    {
        /// <summary>
        /// The app's data folder (created if missing).
        /// </summary>
        public static string AppDataDirectory => Directory.CreateDirectory(JsonFileStore.DataFolder).FullName;

        public static string CacheDirectory => Directory.CreateDirectory(Path.Combine(JsonFileStore.DataFolder, "cache")).FullName;
    }

    public static class MainThread
    {
        public static bool IsMainThread => !Xamarin.Forms.Device.IsInvokeRequired;

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread)
            {
                action();
            }
            else
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
            }
        }
    }

    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Disabled,
        Granted,
        Restricted
    }

    /// <summary>
    /// Runtime permissions; the user of this device grants every request.
    /// </summary>
    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>()
            where TPermission : BasePermission, new() => new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>()
            where TPermission : BasePermission, new() => new TPermission().RequestAsync();

        public abstract class BasePermission
        {
            public virtual Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(PermissionStatus.Granted);

            public virtual Task<PermissionStatus> RequestAsync() => Task.FromResult(PermissionStatus.Granted);
        }

        public class LocationWhenInUse : BasePermission
        {
        }

        public class LocationAlways : BasePermission
        {
        }

        public class Camera : BasePermission
        {
        }

        public class StorageRead : BasePermission
        {
        }

        public class StorageWrite : BasePermission
        {
        }

        public class Photos : BasePermission
        {
        }
    }
}
