/*
 * Schedules an exact alarm that wakes the device and broadcasts to this receiver, which then
 * starts MainActivity as a new task. SetAlarm and CancelAlarm build the same intent with request
 * code 0, so both refer to one alarm and a later call replaces or cancels an earlier one.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using PeldaRix.Driver.Droid;
using PeldaRix.Services;
using Xamarin.Forms;
using static Android.Support.V4.App.ActivityCompat;

namespace PeldaRix.Driver.Droid
{
    [BroadcastReceiver(Enabled = true, Exported = false)]
    public class AppLauncherBroadcast : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            var pm = (PowerManager)context.GetSystemService(Context.PowerService);
            // The partial wake lock keeps the CPU awake while the activity start is requested.
            var wl = pm.NewWakeLock(WakeLockFlags.Partial, "");
            wl.Acquire();

            var i = new Intent(context, typeof(MainActivity));
            i.AddFlags(ActivityFlags.NewTask);
            context.StartActivity(i);

            wl.Release();
        }

        public static void SetAlarm(Context context, long launchTimestamp = 0)
        {
            var i = new Intent(context, typeof(AppLauncherBroadcast));
            var pending = PendingIntent.GetBroadcast(context, 0, i, PendingIntentFlags.CancelCurrent);
            var alarm = (AlarmManager)context.GetSystemService(Context.AlarmService);
            // The time is wall-clock milliseconds; the default 0 is already past, so the alarm
            // fires at once.
            alarm.SetExactAndAllowWhileIdle(AlarmType.RtcWakeup, launchTimestamp, pending);
        }

        public static void CancelAlarm(Context context)
        {
            var i = new Intent(context, typeof(AppLauncherBroadcast));
            var pending = PendingIntent.GetBroadcast(context, 0, i, PendingIntentFlags.CancelCurrent);
            var alarm = (AlarmManager)context.GetSystemService(Context.AlarmService);
            alarm.Cancel(pending);
        }
    }
}
