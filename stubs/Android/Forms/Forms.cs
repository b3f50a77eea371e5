// Stand-in for the Xamarin.Forms Android platform's Forms.Init: gives Xamarin.Forms its platform
// services (main-thread queue, timers, sizes, system resources) without native views.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>The activity Forms was initialised with.</summary>
        [Obsolete("Context is obsolete as of version 2.5. Please use a local context instead.")]
        public static global::Android.Content.Context Context { get; private set; }

        public static bool IsInitialized { get; private set; }

        public static void Init(global::Android.Content.Context activity, Bundle bundle)
        {
#pragma warning disable CS0618
            Context = activity;
#pragma warning restore CS0618
            if (Looper.MainLooper == null || !Looper.MainLooper.IsCurrentThread)
            {
                Looper.PrepareMainLooper();
            }
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            // The idiom is always Phone here; Xamarin.Forms on Android picks Tablet on large
            // screens.
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            Screen.Subscribe();
            IsInitialized = true;
        }
    }

    /// <summary>Device services: one main-thread queue, real timers, no native measuring.</summary>
    sealed class AndroidPlatformServices : IPlatformServices
    {
        static readonly HttpClient s_http = new HttpClient();

        public bool IsInvokeRequired => Looper.MainLooper == null || !Looper.MainLooper.IsCurrentThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light, unlike Xamarin.Forms on Android, which follows the system's night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Looper.MainLooper.Post(action);

        /// <summary>
        /// This ticker never fires, so animations jump to their end instead of running frame by
        /// frame as Android's ticker does.
        /// </summary>
        public Ticker CreateTicker() => new InstantTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                var text = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                {
                    text.Append(b.ToString("x2"));
                }
                return text.ToString();
            }
        }

        /// <summary>Android's sizes in sp for the named sizes.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await s_http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }
            return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new AppDataStorage();

        /// <summary>
        /// Only records a notice; Android would start an activity to view the URI.
        /// </summary>
        public void OpenUriAction(Uri uri) => Screen.AddNotice("OPENED: " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var looper = Looper.MainLooper;
            Action tick = null;
            tick = () =>
            {
                if (callback())
                {
                    looper.PostDelayed(tick, interval);
                }
            };
            looper.PostDelayed(tick, interval);
        }

        public void QuitApplication() => Screen.CloseApp();

        /// <summary>No native views: text is measured at 8 x 20 units per character/line.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // A 5-character label with width constraint 100 measures 40 by 20; Android instead
            // measures the native view.
            var text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text ?? "";
            return new SizeRequest(new Size(Math.Min(widthConstraint, text.Length * 8), 20));
        }
    }

    /// <summary>Animations finish at once, as on a device with animations turned off.</summary>
    sealed class InstantTicker : Ticker
    {
        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
        }

        protected override void DisableTimer()
        {
        }
    }

    sealed class AndroidDeviceInfo : Xamarin.Forms.Internals.DeviceInfo
    {
        /// <summary>
        /// Fixed sizes; Android reads them from the display's metrics.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 2340);
        public override Size ScaledScreenSize => new Size(392.7, 850.9);
        public override double ScalingFactor => 2.75;
    }

    /// <summary>The device's text styles behind Device.Styles.</summary>
    sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            Style Text(double size, FontAttributes attributes = FontAttributes.None)
            {
                var style = new Style(typeof(Label));
                style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = size });
                style.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = attributes });
                return style;
            }
            resources[Device.Styles.TitleStyleKey] = Text(22, FontAttributes.Bold);
            resources[Device.Styles.SubtitleStyleKey] = Text(16);
            resources[Device.Styles.BodyStyleKey] = Text(14);
            resources[Device.Styles.CaptionStyleKey] = Text(12);
            resources[Device.Styles.ListItemTextStyleKey] = Text(16);
            resources[Device.Styles.ListItemDetailTextStyleKey] = Text(14);
            return resources;
        }
    }

    /// <summary>Xamarin.Forms' file store (image cache) in the app's data folder.</summary>
    sealed class AppDataStorage : IIsolatedStorageFile
    {
        static string Full(string path) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), path);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }
}
