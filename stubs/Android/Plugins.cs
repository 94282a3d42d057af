// Stand-in for the Android side of the plug-ins: Plugin.CurrentActivity, Plugin.Permissions' and Xamarin.Essentials'
// activity hooks, Xamarin.Essentials.Vibration (written to the screen) and Xamarin.FormsMaps.
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Platform.Android;

namespace Plugin.CurrentActivity
{
    public class CrossCurrentActivity
    {
        public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();

        public Activity Activity { get; set; }
        public Context AppContext => Application.Context;

        public void Init(Activity activity, Bundle bundle) => Activity = activity;
    }
}

namespace Plugin.Permissions
{
    // The stand-in's permission requests are answered at once from settings: no request waits for this result.
    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
    }
}

namespace Xamarin.Essentials
{
    public static class Platform
    {
        // Nothing to set up headless.
        public static void Init(Activity activity, Bundle bundle) { }

        // Essentials' stand-in asks for no permission through the activity: there is no pending request to complete.
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
    }

    public static class Vibration
    {
        public static void Vibrate(double duration) => HeadlessPlatform.Print("VIBRATE " + duration + " ms");
    }
}

namespace Xamarin
{
    // Maps are kept by the Xamarin.Forms.Maps stand-in: nothing to set up.
    public static class FormsMaps
    {
        public static void Init(Activity activity, Bundle bundle) { }
    }
}

namespace Xamarin.Forms.Maps.Android
{
    internal static class NamespaceAnchor { }
}
