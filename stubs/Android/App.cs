// Stand-in for Android.App: activities started by StartActivity on the main loop, alarms firing their PendingIntent
// when due, notifications written to the screen.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Xamarin.Forms.Platform.Android;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string RoundIcon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    public class Activity : Context
    {
        private static Activity top;

        public Intent Intent { get; set; }
        public ScreenOrientation RequestedOrientation { get; set; }
        public Window Window { get; } = new Window();

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        public virtual void OnBackPressed() => HeadlessPlatform.Back();

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

        // Runs on the main loop. A SingleTop activity already on top is kept and brought to the front, as Android does.
        internal static void Launch(Intent intent)
        {
            MainLoop.Thread = Thread.CurrentThread;
            bool singleTop = intent.Component.GetCustomAttribute<ActivityAttribute>()?.LaunchMode == LaunchMode.SingleTop
                || (intent.Flags & ActivityFlags.SingleTop) != 0;
            // A SingleTop activity already on top gets no OnNewIntent call in this stub and keeps
            // its old Intent, whereas Android delivers the new intent to it through OnNewIntent.
            if (singleTop && top?.GetType() == intent.Component) { HeadlessPlatform.Foreground(); return; }
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            top = activity;
            activity.OnCreate(null);
        }
    }

    internal static class MainLoop
    {
        internal static Thread Thread;

        internal static void Run(Action action)
        {
            if (Thread == System.Threading.Thread.CurrentThread) action();
            else HeadlessPlatform.Post(action);
        }
    }

    [Flags]
    public enum PendingIntentFlags { CancelCurrent = 0x10000000 }

    public class PendingIntent
    {
        private static readonly List<PendingIntent> live = new List<PendingIntent>();
        private Context context;
        private Intent intent;
        private int requestCode;
        private bool broadcast, canceled;

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get(context, requestCode, intent, flags, false);

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get(context, requestCode, intent, flags, true);

        private static PendingIntent Get(Context context, int requestCode, Intent intent, PendingIntentFlags flags, bool broadcast)
        {
            var p = new PendingIntent { context = context, intent = intent, requestCode = requestCode, broadcast = broadcast };
            lock (live)
            {
                var old = live.Find(p.Matches);
                if (old != null && (flags & PendingIntentFlags.CancelCurrent) == 0) return old;
                if (old != null) { old.canceled = true; live.Remove(old); }
                live.Add(p);
            }
            return p;
        }

        internal bool Matches(PendingIntent o) => o.broadcast == broadcast && o.requestCode == requestCode
            && o.intent.Component == intent.Component && o.intent.Action == intent.Action && o.intent.Data?.ToString() == intent.Data?.ToString();

        public void Send()
        {
            // Sending a canceled PendingIntent silently does nothing in this stub, whereas Android
            // throws PendingIntent.CanceledException.
            if (canceled) return;
            if (!broadcast) context.StartActivity(intent);
            else MainLoop.Run(() => ((BroadcastReceiver)Activator.CreateInstance(intent.Component)).OnReceive(context, intent));
        }
    }

    public enum AlarmType { RtcWakeup = 0 }

    public class AlarmManager
    {
        private static readonly List<KeyValuePair<PendingIntent, Timer>> alarms = new List<KeyValuePair<PendingIntent, Timer>>();

        public void SetExactAndAllowWhileIdle(AlarmType type, long triggerAtMillis, PendingIntent operation)
        {
            Cancel(operation);
            // An alarm more than 4294967294 ms (about 49.7 days) ahead fires at that limit in this
            // stub, while Android keeps the requested time; a time already past fires at once in
            // both.
            long delay = Math.Min(Math.Max(0, triggerAtMillis - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()), 4294967294L);
            var timer = new Timer(Fire, operation, Timeout.Infinite, Timeout.Infinite);
            lock (alarms) alarms.Add(new KeyValuePair<PendingIntent, Timer>(operation, timer));
            timer.Change(delay, Timeout.Infinite);
        }

        public void Cancel(PendingIntent operation)
        {
            lock (alarms)
                foreach (var a in alarms.FindAll(a => a.Key.Matches(operation))) { a.Value.Dispose(); alarms.Remove(a); }
        }

        private static void Fire(object state)
        {
            lock (alarms)
            {
                int i = alarms.FindIndex(a => a.Key == state);
                if (i < 0) return;
                alarms[i].Value.Dispose();
                alarms.RemoveAt(i);
            }
            ((PendingIntent)state).Send();
        }
    }

    public enum NotificationImportance { High = 4 }
    public enum NotificationVisibility { Public = 1 }
    public enum NotificationPriority { Max = 2 }

    public class NotificationChannel
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }
        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
        public NotificationVisibility LockscreenVisibility { get; set; }
        public Android.Net.Uri Sound { get; private set; }
        public Android.Media.AudioAttributes AudioAttributes { get; private set; }
        public bool BypassDnd { get; private set; }
        public bool Lights { get; private set; }
        public bool Vibration { get; private set; }
        public void SetSound(Android.Net.Uri sound, Android.Media.AudioAttributes attributes) { Sound = sound; AudioAttributes = attributes; }
        public void SetBypassDnd(bool bypassDnd) => BypassDnd = bypassDnd;
        public void EnableLights(bool lights) => Lights = lights;
        public void EnableVibration(bool vibration) => Vibration = vibration;
    }

    public class Notification
    {
        public string ChannelId { get; internal set; }
        public int SmallIcon { get; internal set; }
        public string Title { get; internal set; }
        public string Text { get; internal set; }
        public bool AutoCancel { get; internal set; }
        public int Visibility { get; internal set; }
        public long[] Vibrate { get; internal set; }
        public int Priority { get; internal set; }
        public string Category { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }
        public Android.Net.Uri Sound { get; internal set; }
    }

    public class NotificationManager
    {
        private static readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();

        /// <summary>
        /// Creating a channel again with a known id replaces it whole in this stub, whereas Android
        /// updates only its name and description and keeps the other settings.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel) { lock (channels) channels[channel.Id] = channel; }

        /// <summary>
        /// Notify only prints the title and text and ignores the id, so a repeated id prints again
        /// instead of replacing the earlier notification as Android does.
        /// </summary>
        public void Notify(int id, Notification notification) => HeadlessPlatform.Print("NOTIFICATION " + notification.Title + ": " + notification.Text);

        public bool AreNotificationsEnabled() => DeviceSettings.Flag("PELDARIX_NOTIFICATIONS", true);
    }
}
