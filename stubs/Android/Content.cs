// Stand-in for Android.Content, Android.Content.PM, Android.Net, Android.Provider and Android.Runtime: contexts,
// intents and broadcasts; the package's name and versionName read from AndroidManifest.xml; the device's answers
// from the PELDARIX_... settings (see DeviceSettings).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Xamarin.Forms.Platform.Android;

namespace Android
{
    internal static class DeviceSettings
    {
        internal static string Text(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrWhiteSpace(value) ? fallback : value.Trim();
        }

        internal static bool Flag(string name, bool fallback)
        {
            string value = Text(name, null)?.ToLowerInvariant();
            return value == null ? fallback : value == "1" || value == "true" || value == "yes" || value == "on";
        }

        // Default: a stable id of this machine and user, as an Android id is of a phone and app.
        internal static string AndroidId => Text("PELDARIX_ANDROID_ID", null) ?? Convert.ToHexString(
            SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).Substring(0, 16).ToLowerInvariant();
    }
}

namespace Android.Content
{
    public class Context
    {
        public const string PowerService = "power";
        public const string AlarmService = "alarm";
        public const string NotificationService = "notification";
        public const string TelephonyService = "phone";
        public const string ConnectivityService = "connectivity";

        private static readonly Dictionary<string, object> services = new Dictionary<string, object>
        {
            [PowerService] = new PowerManager(),
            [AlarmService] = new AlarmManager(),
            [NotificationService] = new NotificationManager(),
            [TelephonyService] = new Android.Telephony.TelephonyManager(),
            [ConnectivityService] = new Android.Net.ConnectivityManager(),
        };

        public Context ApplicationContext => Android.App.Application.Context;
        public ContentResolver ContentResolver { get; } = new ContentResolver();
        public PackageManager PackageManager { get; } = new PackageManager();
        public string PackageName => Manifest.Package;

        public object GetSystemService(string name) => services.TryGetValue(name, out object service) ? service : null;

        // An intent naming an activity starts it on the main loop; any other (a web page, a settings screen) is
        // written to the screen.
        public void StartActivity(Intent intent)
        {
            // Android resolves an intent's action and data to any matching activity, but this stub
            // launches only an intent that names an Activity type. It prints every other intent
            // instead of opening it.
            if (intent.Component != null && typeof(Activity).IsAssignableFrom(intent.Component))
                MainLoop.Run(() => Activity.Launch(intent));
            else
                HeadlessPlatform.Print(("OPEN " + intent.Action + " " + intent.Data).TrimEnd());
        }

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
    }

    public class ContentResolver
    {
        public const string SchemeAndroidResource = "android.resource";
    }

    [Flags]
    public enum ActivityFlags
    {
        FromBackground = 0x4,
        ClearTop = 0x4000000,
        NewTask = 0x10000000,
        SingleTop = 0x20000000
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";

        /// <summary>
        /// packageContext is ignored here, while Android takes the package from it to build the
        /// component name.
        /// </summary>
        public Intent(Context packageContext, Type type) { Component = type; }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

        public Type Component { get; }
        public string Action { get; private set; }
        public Android.Net.Uri Data { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public List<string> Categories { get; } = new List<string>();
        public Bundle Extras { get; private set; }

        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetAction(string action) { Action = action; return this; }
        public Intent AddCategory(string category) { Categories.Add(category); return this; }
        public Intent PutExtra(string name, string value) { (Extras ??= new Bundle()).PutString(name, value); return this; }
    }

    public abstract class BroadcastReceiver
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }
    public enum LaunchMode { Multiple = 0, SingleTop = 1 }
    public enum ScreenOrientation { Portrait = 1, SensorPortrait = 7 }
    public enum Permission { Denied = -1, Granted = 0 }

    public class PackageInfo
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
    }

    public class PackageManager
    {
        /// <summary>
        /// Flags are ignored and no package name fails here, while Android throws
        /// NameNotFoundException for a package that is not installed.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, int flags) => new PackageInfo { PackageName = packageName, VersionName = Manifest.VersionName };
    }

    // The app's AndroidManifest.xml, found next to the running program (or in its Properties folder).
    internal static class Manifest
    {
        private static readonly XElement root = Load();

        internal static string Package => (string)root?.Attribute("package") ?? Assembly.GetEntryAssembly()?.GetName().Name.ToLowerInvariant();
        internal static string VersionName => (string)root?.Attribute(XName.Get("versionName", "http://schemas.android.com/apk/res/android")) ?? "1.0";

        private static XElement Load()
        {
            foreach (string dir in new[] { AppContext.BaseDirectory, Path.GetDirectoryName(typeof(Manifest).Assembly.Location) })
                foreach (string file in new[] { "AndroidManifest.xml", Path.Combine("Properties", "AndroidManifest.xml") })
                    if (File.Exists(Path.Combine(dir, file)))
                        return XDocument.Load(Path.Combine(dir, file)).Root;
            return null;
        }
    }
}

namespace Android.Net
{
    public class Uri
    {
        private readonly string text;
        private Uri(string text) { this.text = text; }
        /// <summary>
        /// The string is kept as given with no parsing, so the parts that Android's Uri exposes,
        /// such as scheme and path, are not available here.
        /// </summary>
        public static Uri Parse(string uriString) => new Uri(uriString);
        public override string ToString() => text;
    }

    public enum RestrictBackgroundStatus { Disabled = 1, Whitelisted = 2, Enabled = 3 }

    public class ConnectivityManager
    {
        public RestrictBackgroundStatus RestrictBackgroundStatus =>
            DeviceSettings.Flag("PELDARIX_BACKGROUND_RESTRICTED", false) ? RestrictBackgroundStatus.Enabled : RestrictBackgroundStatus.Disabled;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionIgnoreBatteryOptimizationSettings = "android.settings.IGNORE_BATTERY_OPTIMIZATION_SETTINGS";
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";

        public static class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>
            /// Only android_id gets an answer here, and any other name gives null, while Android
            /// reads the named secure setting.
            /// </summary>
            public static string GetString(Android.Content.ContentResolver resolver, string name) => name == AndroidId ? DeviceSettings.AndroidId : null;
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }
        public string FullName { get; }
        public bool IsApplication { get; set; }
    }
}

namespace Android.Content.Res
{
    // Named only in usings by PeldaRix.Driver.Droid.
    internal static class NamespaceAnchor { }
}
