// Stand-in for Xamarin.Forms' Android platform services: the headless platform that replaces Xamarin.Forms' Android renderers
// (Device.PlatformServices on the main loop, Device.Info, system styles, saved properties, the platform's INavigation).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Device services give fixed answers instead of asking Android: a light theme, Color.Default
    /// for every named color, fixed font sizes, and text sized by counting characters; opening a
    /// URI only prints OPEN with the address.
    /// </summary>
    class HeadlessServices : IPlatformServices
    {
        static readonly HttpClient Http = new HttpClient();

        public bool IsInvokeRequired => HeadlessPlatform.IsInvokeRequired;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;
        public void BeginInvokeOnMainThread(Action action) => HeadlessPlatform.Post(action);
        public Ticker CreateTicker() => new LoopTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);
        public IIsolatedStorageFile GetUserStoreForApplication() => new StorageFolder();
        public void OpenUriAction(Uri uri) => HeadlessPlatform.Print("OPEN " + uri);
        public void StartTimer(TimeSpan interval, Func<bool> callback) => HeadlessPlatform.StartTimer(interval, callback);
        public void QuitApplication() => HeadlessPlatform.Quit();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        // A text is measured at about 8 units a character, wrapped to the width offered, 24 units a line.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var text = view is Label l ? l.Text ?? l.FormattedText?.ToString() : view is Button b ? b.Text : (view as InputView)?.Text;
            double width = (text?.Length ?? 4) * 8 + 16;
            double fitted = Math.Max(1, Math.Min(width, widthConstraint));
            return new SizeRequest(new Size(fitted, 24 * Math.Ceiling(width / fitted) + 16), new Size(40, 40));
        }
    }

    /// <summary>
    /// The screen size is fixed at 1080 by 1920 pixels with a scaling factor of 3, whatever device
    /// runs it.
    /// </summary>
    class HeadlessDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    // Animations tick on the main loop every 16 ms while the ticker is on.
    class LoopTicker : Ticker
    {
        int generation;
        bool on;

        protected override void EnableTimer()
        {
            var mine = ++generation;
            on = true;
            HeadlessPlatform.StartTimer(TimeSpan.FromMilliseconds(16), () =>
            {
                if (!on || mine != generation) return false;
                SendSignals(-1);
                return true;
            });
        }

        protected override void DisableTimer() => on = false;
    }

    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    // Application.Properties, kept in memory for the life of the process.
    class MemoryDeserializer : IDeserializer
    {
        /// <summary>
        /// Saved properties live only in this static dictionary, so they are lost when the process
        /// ends, unlike Android, which keeps them in a file.
        /// </summary>
        static Dictionary<string, object> saved = new Dictionary<string, object>();

        public Task<IDictionary<string, object>> DeserializePropertiesAsync() =>
            Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>(saved));

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            saved = new Dictionary<string, object>(properties);
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Files go to a forms-headless-store folder under the system temp path rather than the app's
    /// private storage, so every process on the machine shares them.
    /// </summary>
    class StorageFolder : IIsolatedStorageFile
    {
        static readonly string Root = Path.Combine(Path.GetTempPath(), "forms-headless-store");
        static string Full(string path) => Path.Combine(Root, path);

        public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Full(path)); return Task.CompletedTask; }
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }

    // The platform's navigation, as Android's: modal pages only; page pushes belong to a NavigationPage.
    class PlatformNavigation : INavigation
    {
        internal readonly List<Page> Modals = new List<Page>();

        public IReadOnlyList<Page> ModalStack => Modals.ToList();
        public IReadOnlyList<Page> NavigationStack => new List<Page>();

        static Exception Global(string what) =>
            new InvalidOperationException(what + " is not supported globally on Android, please use a NavigationPage.");

        public void InsertPageBefore(Page page, Page before) => throw Global("InsertPageBefore");
        public void RemovePage(Page page) => throw Global("RemovePage");
        public Task<Page> PopAsync() => PopAsync(true);
        public Task<Page> PopAsync(bool animated) => throw Global("PopAsync");
        public Task PopToRootAsync() => PopToRootAsync(true);
        public Task PopToRootAsync(bool animated) => throw Global("PopToRootAsync");
        public Task PushAsync(Page page) => PushAsync(page, true);
        public Task PushAsync(Page page, bool animated) => throw Global("PushAsync");
        public Task PushModalAsync(Page modal) => PushModalAsync(modal, true);
        public Task<Page> PopModalAsync() => PopModalAsync(true);

        public Task PushModalAsync(Page modal, bool animated)
        {
            Modals.Add(modal);
            HeadlessPlatform.Enable(modal, true, true);
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync(bool animated)
        {
            if (Modals.Count == 0) throw new InvalidOperationException("No modal page to pop.");
            var modal = Modals[Modals.Count - 1];
            Modals.RemoveAt(Modals.Count - 1);
            HeadlessPlatform.Enable(modal, false, true);
            return Task.FromResult(modal);
        }
    }
}
