/*
 * Provides the Android side of the driver app's shared platform service: device id, package
 * version, update checks against server version data, push registration and notification channels,
 * local notifications, and prompts that send the user to system settings for battery optimisation,
 * data saver and notifications. Most members reach Android through the current activity's
 * application context, while the settings checks use MainActivity.TkAppContext. Dialogs go through
 * TkPage.DisplayAlert and server calls go through TkCtx services, so both must be ready before
 * these methods run. PushRegister creates the channels that SendNotification posts into, so on API
 * 26 and above it has to run first for notifications to show.
 */
using System;
using System.Text;
using Android.Content;
using Android.Content.PM;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Telephony;
using PeldaRix.Driver.Services;
using PeldaRix.Services;
using Xamarin.Essentials;
using AndroidApp = Android.App.Application;

using Plugin.CurrentActivity;
using Android.App;
using Android.Views;
using Firebase;
using Firebase.Iid;
using Firebase.Messaging;
using System.Threading.Tasks;
using CoreApp = global::Android.App.Application;
using AContext = Android.Content.Context;

using System.Diagnostics;
using PeldaRix.Services.Dto.Traveller;

namespace PeldaRix.Driver.Droid
{
    internal class PlatformCommonService : BasePlatformCommonService
    {
        /// <summary>
        /// Re-entry guard for CheckNotificationPermission. It stays true while that method awaits
        /// its dialog, so a second call made meanwhile skips the whole check and returns false.
        /// </summary>
        private static bool locker = false;

        /// <summary>
        /// Returns the Android ID from secure settings, read through the current activity's
        /// application context.
        /// </summary>
        public override string GetDeviceUniqueId()
        {
            return Settings.Secure
                .GetString(CrossCurrentActivity.Current.AppContext.ContentResolver,
                    Settings.Secure.AndroidId);
        }

        /// <summary>
        /// Returns the enum member's name, so the result is always the text "Driver".
        /// </summary>
        public override string GetSystemType()
        {
            return AccountType.Driver.ToString();
        }

        public override string GetPackageVersion()
        {
            AContext context = CrossCurrentActivity.Current.AppContext;
            // VersionName is the manifest's version name string, which ManageAppUpdates later
            // parses as a dotted numeric version.
            return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
        }

        public override async Task ManageAppUpdates()
        {
            // A null reply means no version data is available, and the method then does nothing.
            var serverAppInfos = await TkCtx.CommonService.GetVersionMgmtInfos(new { RiderType = 0, Platform = "Android" });
            if (serverAppInfos == null)
                return;

            AContext context = CrossCurrentActivity.Current.AppContext;
            string currentVersionString = GetPackageVersion();

            // System.Version compares each part as a number, so "1.2.10" counts as newer than
            // "1.2.9". A version name that is not dotted numbers makes the constructor throw,
            // which ends the method before any prompt.
            var currentVersion = new System.Version(currentVersionString);
            var serverVersion = new System.Version(serverAppInfos.AppVersion);

            // If the server version is newer but neither ForceUpgrade nor RecommendUpgrade is set,
            // no prompt is shown.
            if (serverVersion > currentVersion)
            {
                Intent playStore = new Intent(Intent.ActionView);
                playStore.SetData(Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + context.PackageName));
                // NewTask is needed because the store page is started from the application context
                // rather than from an activity.
                playStore.AddFlags(ActivityFlags.NewTask);

                string updateMessage = "";
                if (serverAppInfos.ForceUpgrade)
                {
                    updateMessage = "Une mise à jour importante doit être effectuée.";
                    if (serverAppInfos.ForceLogout)
                        updateMessage += "\nLa nouvelle mise à jour nécessite une déconexion de votre compte.";

                    // The forced path has only an OK button, so the user cannot decline; logout,
                    // the store page and the process kill always follow.
                    await TkPage.DisplayAlert("Mise à jour", updateMessage, "OK");

                    if (serverAppInfos.ForceLogout)
                        await TkCtx.CommonService.Logout();

                    context.ApplicationContext.StartActivity(playStore);
                    // The app's own process is ended once the store page has been started, so the
                    // outdated build stops running.
                    Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
                    return;
                }
                else if (serverAppInfos.RecommendUpgrade)
                {
                    updateMessage = "Une mise à jour est disponible, voulez-vous l'effectuer maintenant ?";
                    if (serverAppInfos.ForceLogout)
                        updateMessage += "\nLa nouvelle mise à jour nécessite une déconexion de votre compte.";

                    // Returns true for "OUI"; "NON" leaves the app running with no further action.
                    bool userAnswer = await TkPage.DisplayAlert("Mise à jour", updateMessage, "OUI", "NON");
                    if (userAnswer)
                    {
                        if (serverAppInfos.ForceLogout)
                            await TkCtx.CommonService.Logout();

                        context.ApplicationContext.StartActivity(playStore);
                        Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
                        return;
                    }
                }
            }
        }

        public override async Task PushRegister()
        {
            CreateNotificationChannel();
            // The token is passed to the backend exactly as read, with no check on its value.
            string pushToken = FirebaseInstanceId.Instance.Token;

            await TkCtx.PushService.RegisterDevice(pushToken);
        }

        void CreateNotificationChannel()
        {
            // Notification channels are new in API 26 (and not a part of the
            // support library). There is no need to create a notification
            // channel on older versions of Android.
            if ((int)Android.OS.Build.VERSION.SdkInt < 26)
            {
                return;
            }

            // The general channel, used by SendNotification when isRide is false.
            var channel = new NotificationChannel(MainActivity.CHANNEL_ID,
                "Solvavan Pro",
                NotificationImportance.High)
            {
                Description = "Firebase Cloud Messages appear in this channel"
            };

            var manager = (NotificationManager)CrossCurrentActivity.Current.AppContext.GetSystemService(Context.NotificationService);
            manager.CreateNotificationChannel(channel);

            // Builds an android.resource URI that points at the raw "sharp" sound packaged with
            // this app.
            var hailRingUri = Android.Net.Uri.Parse(string.Format("{0}://{1}/{2}", ContentResolver.SchemeAndroidResource, 
                CrossCurrentActivity.Current.AppContext.PackageName, Resource.Raw.sharp));
            var attributes = new AudioAttributes.Builder().SetContentType(AudioContentType.Sonification).SetUsage(AudioUsageKind.Notification).Build();
            // The ride channel plays the custom sound, bypasses Do Not Disturb, and shows in full
            // on the lock screen. Once Android has created a channel, a later create with the same
            // id does not change its sound or importance.
            channel = new NotificationChannel(MainActivity.CHANNEL_ID_RECEIVINGHAIL, "Reception d'une course", NotificationImportance.High);
            channel.SetSound(hailRingUri, attributes);
            channel.SetBypassDnd(true);
            channel.EnableLights(true);
            channel.EnableVibration(true);
            channel.LockscreenVisibility = NotificationVisibility.Public;
            manager.CreateNotificationChannel(channel);

            return;
        }

        public override async Task PushUnRegister()
        {
            await TkCtx.PushService.UnRegisterDevice();
        }

        public override void SendNotification(string title, string body, bool isRide = false)
        {

            // Milliseconds is only the millisecond part of the current second, so ids range from 0
            // to 999. The same number also serves as the PendingIntent request code.
            int notificationId = System.DateTime.Now.TimeOfDay.Milliseconds;

            AContext context = CrossCurrentActivity.Current.AppContext;
            var channelId = !isRide ? MainActivity.CHANNEL_ID : MainActivity.CHANNEL_ID_RECEIVINGHAIL;
            Intent intent = new Intent(context, typeof(MainActivity));
            intent.SetAction(Intent.ActionMain);
            intent.AddCategory(Intent.CategoryLauncher);
            intent.AddFlags(ActivityFlags.NewTask);
            // ClearTop with SingleTop makes an existing MainActivity on top of the task receive
            // the intent instead of a new instance being created.
            intent.AddFlags(ActivityFlags.ClearTop);
            intent.AddFlags(ActivityFlags.SingleTop);
            intent.AddFlags(ActivityFlags.FromBackground);

            NotificationManager notificationManager = (NotificationManager)CrossCurrentActivity.Current.AppContext.GetSystemService(Context.NotificationService);

            // CancelCurrent cancels any pending intent that matches this one before a new one is
            // created.
            PendingIntent pendingIntent = PendingIntent.GetActivity(
                /* context */ context,
                /* requestCode */ notificationId,
                /* intent */ intent,
                /* flags */ PendingIntentFlags.CancelCurrent);

            NotificationCompat.Builder notificationBuilder = new NotificationCompat.Builder(context, channelId)
                .SetSmallIcon(Resource.Drawable.notification_text)
                .SetContentTitle(title)
                .SetContentText(body)
                .SetAutoCancel(true)
                .SetVisibility(NotificationVisibility.Public.GetHashCode())
                .SetVibrate(new long[] { 0, 500, 1000 })
                .SetPriority(NotificationPriority.Max.GetHashCode())
                .SetCategory(NotificationCompat.CategoryAlarm)
                .SetContentIntent(pendingIntent);

            if (isRide)
            {
                var hailRingUri = Android.Net.Uri.Parse(string.Format("{0}://{1}/{2}", ContentResolver.SchemeAndroidResource, CrossCurrentActivity.Current.AppContext.PackageName, Resource.Raw.sharp));
                // The builder's sound only matters below API 26; from API 26 on, the ride
                // channel's own sound is used.
                notificationBuilder.SetSound(hailRingUri);

                TelephonyManager telephonyManager = (TelephonyManager)context.GetSystemService(Context.TelephonyService);
                // During an active call, three short vibrations are added. Each
                // Task.Delay(500).Wait() blocks the calling thread, about one second in total.
                if (telephonyManager?.CallState == CallState.Offhook)
                {
                    Vibration.Vibrate(250);
                    // Half a second's pause between the three vibrations.
                    Task.Delay(500).Wait();
                    Vibration.Vibrate(250);
                    Task.Delay(500).Wait();
                    Vibration.Vibrate(250);
                }
            }

            notificationManager.Notify(notificationId, notificationBuilder.Build());

            // The launch intent is fired twice: started directly here, then again through the
            // pending intent.
            context.StartActivity(intent);
            pendingIntent.Send();
        }

        public override async Task CheckSettings()
        {
            AContext appContext = MainActivity.TkAppContext;
            var powerManager = appContext.GetSystemService(Context.PowerService) as PowerManager;
            // This check runs on every API level; only the data-saver check below is limited to
            // API 26 and above.
            if (!powerManager.IsIgnoringBatteryOptimizations(appContext.PackageName))
            {
                // A stored "BatteryOptimization" setting with DontRemind set suppresses the prompt
                // permanently.
                var dontRemindBatteryParam = TkCtx.Db.Find<SettingsDto>("BatteryOptimization");
                if (dontRemindBatteryParam == null || !dontRemindBatteryParam.DontRemind)
                {
                    var userResponse = await TkPage.DisplayAlert("Optimisation de la batterie", "Pour une expérience améliorée et non limitée, merci de désactiver l'optimisation de batterie pour SolvavanPro.\nCliquez OK puis en haut de la page Applis non optimisées > Sélectionnez Toutes les applis > Solvavan Pro > Désactiver", "Ok", "Plus tard");
                    if (userResponse)
                    {
                        // Opens the system list of battery-optimised apps, not a page for this
                        // package alone.
                        appContext.StartActivity(new Intent(Android.Provider.Settings.ActionIgnoreBatteryOptimizationSettings));
                    }
                    else
                    {
                        // "Plus tard" saves DontRemind, either updating the existing record or
                        // adding a new one. Both changes happen inside Db.Write, because Realm
                        // only allows changes within a write transaction.
                        if (dontRemindBatteryParam != null)
                            TkCtx.Db.Write(() => dontRemindBatteryParam.DontRemind = true);
                        else
                        {
                            TkCtx.Db.Write(() =>
                            {
                                TkCtx.Db.Add(new SettingsDto
                                {
                                    Code = "BatteryOptimization",
                                    DontRemind = true,
                                });
                            });
                        }
                    }
                }
            }

            // Below API 26 the method stops here, so the data-saver check never runs on those
            // versions.
            if ((int)Android.OS.Build.VERSION.SdkInt < 26)
            {
                return;
            }

            var connectivityManager = appContext.GetSystemService(Context.ConnectivityService) as ConnectivityManager;
            // Enabled means data saver is blocking background data for this app.
            if (connectivityManager.RestrictBackgroundStatus == RestrictBackgroundStatus.Enabled)
            {
                var dataUserAuth = await TkPage.DisplayAlert("Restriction de données", "Solvavan a besoin de désactiver la restriction de donnée de l'économiseur. Souhaitez vous l'autoriser ?", "Oui", "Non");
                if (dataUserAuth)
                    appContext.StartActivity(new Intent("android.settings.IGNORE_BACKGROUND_DATA_RESTRICTIONS_SETTINGS", Android.Net.Uri.Parse("package:" + appContext.PackageName)));
            }
        }

        public override async Task<bool> CheckNotificationPermission()
        {
            bool isEnabled = false;

            if (!locker)
            {
                locker = true;
                AContext appContext = MainActivity.TkAppContext;
                // Below API 24 the support-library compat manager is used; from 24 on, the
                // platform NotificationManager answers directly.
                if ((int)Android.OS.Build.VERSION.SdkInt < 24)
                {
                    var manager = NotificationManagerCompat.From(appContext);
                    isEnabled = manager.AreNotificationsEnabled();
                }
                else
                {
                    var notifManager = appContext.GetSystemService(Context.NotificationService) as NotificationManager;
                    isEnabled = notifManager.AreNotificationsEnabled();
                }

                if (!isEnabled)
                {
                    await TkPage.DisplayAlert("Notifications", "Pour être certain de profiter pleinement des courses Solvavan merci d'accepter les notifications.", "OK");
                    // Opens this app's details page in system settings so the user can turn
                    // notifications on.
                    appContext.StartActivity(new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings, Android.Net.Uri.Parse("package:" + appContext.PackageName)));
                }
                locker = false;
            }
            // Returns the state read before any prompt, so it stays false even if the user enables
            // notifications afterwards.
            return isEnabled;
        }
    }
}
