// Stand-in for the Android support library (Android.Support.V4), Firebase.Iid and the namespaces that PeldaRix.Driver.Droid names
// only in usings (Firebase.Messaging, Java.IO, Microsoft.WindowsAzure.MobileServices).
using Android.App;
using Android.Content;

namespace Android.Support.V4.Content
{
    /// <summary>
    /// ContextCompat and ActivityCompat are empty here, unlike the Android support library, where
    /// they offer static helpers such as CheckSelfPermission; the notification builder only records
    /// its settings on one Notification.
    /// </summary>
    public class ContextCompat { }
}

namespace Android.Support.V4.App
{
    public class ActivityCompat : Android.Support.V4.Content.ContextCompat { }

    public class NotificationCompat
    {
        public const string CategoryAlarm = "alarm";

        public class Builder
        {
            private readonly Notification notification = new Notification();

            public Builder(Context context, string channelId) { notification.ChannelId = channelId; }

            public Builder SetSmallIcon(int icon) { notification.SmallIcon = icon; return this; }
            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            public Builder SetAutoCancel(bool autoCancel) { notification.AutoCancel = autoCancel; return this; }
            public Builder SetVisibility(int visibility) { notification.Visibility = visibility; return this; }
            public Builder SetVibrate(long[] pattern) { notification.Vibrate = pattern; return this; }
            public Builder SetPriority(int priority) { notification.Priority = priority; return this; }
            public Builder SetCategory(string category) { notification.Category = category; return this; }
            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
            public Builder SetSound(Android.Net.Uri sound) { notification.Sound = sound; return this; }
            /// <summary>
            /// Build returns the same Notification object on every call, whereas the library's
            /// Build creates a new one each time.
            /// </summary>
            public Notification Build() => notification;
        }
    }

    public class NotificationManagerCompat
    {
        private readonly Context context;
        private NotificationManagerCompat(Context context) { this.context = context; }

        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat(context);

        public bool AreNotificationsEnabled() => ((NotificationManager)context.GetSystemService(Context.NotificationService)).AreNotificationsEnabled();
    }
}

namespace Firebase.Iid
{
    public class FirebaseInstanceId
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        // This device's push token, derived from its Android id.
        public string Token => "token-" + Android.DeviceSettings.AndroidId;
    }
}

namespace Firebase.Messaging
{
    internal static class NamespaceAnchor { }
}

namespace Java.IO
{
    internal static class NamespaceAnchor { }
}

namespace Microsoft.WindowsAzure.MobileServices
{
    internal static class NamespaceAnchor { }
}
