/*
 * Hosts the driver app on Android: OnCreate registers platform services with TkCtx, initialises
 * Forms, maps, the current-activity plugin and Essentials, and loads AppRoot. It then sets or
 * cancels the launch alarm from the stored weekly start schedule. Permission results go to both
 * permission libraries, and the back button obeys a flag set through TkEvents.AllowGoBackEvent.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.OS;
using Android.Content;

using Plugin.CurrentActivity;
using Plugin.Permissions;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using PeldaRix.Services;
using PeldaRix.Driver.Services;


namespace PeldaRix.Driver.Droid
{
    [Activity(Label = "Solvavan Chauffeurs", Icon = "@mipmap/icon_launcher", RoundIcon = "@mipmap/icon_launcher_round", Theme = "@style/MainTheme"
        , ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, LaunchMode = LaunchMode.SingleTop)]
    public class MainActivity : FormsAppCompatActivity
    {
        internal static readonly string CHANNEL_ID = "solvavan_driver_notification_channel";
        internal static readonly string CHANNEL_ID_RECEIVINGHAIL = "solvavan_driver_notification_channel_ReceivingHail";

        internal static readonly int NOTIFICATION_ID = 100;

        public static Android.Content.Context TkAppContext { get; private set; }

        private static bool _allowPressBack = true;

        protected override void OnCreate( Bundle bundle)
        {
            // The Realm schema is registered before anything opens the database.
            RealmModuleInitializer.Initialize();

            // These implementations are injected before base.OnCreate and LoadApplication, so
            // shared code that resolves them during startup gets the Android versions.
            TkCtx.InjectModule(typeof(IPlatformCommonService), typeof(PlatformCommonService));
            TkCtx.InjectModule(typeof(IDriverPositionService), typeof(PositionService));
            TkCtx.InjectModule(typeof(IToastMessageService), typeof(ToastMessageService));

            base.OnCreate(bundle);

            RequestedOrientation = ScreenOrientation.SensorPortrait;

            Window.AddFlags(WindowManagerFlags.KeepScreenOn);

            global::Xamarin.Forms.Forms.Init(this, bundle);
            Xamarin.FormsMaps.Init(this, bundle);

            CrossCurrentActivity.Current.Init(this, bundle);
            Xamarin.Essentials.Platform.Init(this, bundle);

            TkEvents.AllowGoBackEvent += TkEvents_AllowGoBackEvent;

            // This is set before LoadApplication, so code that runs while AppRoot is built already
            // sees this activity in TkAppContext.
            TkAppContext = this;
            LoadApplication(new AppRoot());

            // The app launches itself at the driver's next start of activity ("Jours & Heures
            // d'activité"), should it be closed by then; with no start ahead none is pending.
            long? nextStart = NextStartOfActivity();
            if (nextStart.HasValue) AppLauncherBroadcast.SetAlarm(this, nextStart.Value);
            else AppLauncherBroadcast.CancelAlarm(this);
        }

        /// <summary>
        /// Checks today and the next seven days, eight dates in all, and returns the first
        /// scheduled start later than now as Unix milliseconds. For example, on a Monday at 10:00
        /// with only a Monday 08:30 schedule, day 0 gives a past 08:30 and day 7 gives next Monday
        /// 08:30.
        /// </summary>
        private static long? NextStartOfActivity()
        {
            var schedules = TkCtx.Db.All<DriverStartScheduleDto>().ToList();
            for (int day = 0; day <= 7; day++)
            {
                var date = DateTime.Today.AddDays(day);
                // Schedules match on the weekday name from DayOfWeek.ToString(), such as "Monday",
                // and the first one wins if there are duplicates. A day without a schedule yields
                // MinValue, which never passes the check below.
                var schedule = schedules.FirstOrDefault(s => s.WeekDay == date.DayOfWeek.ToString());
                var start = schedule == null ? DateTime.MinValue : date.AddHours(schedule.StartHour).AddMinutes(schedule.StartMinute);
                if (start > DateTime.Now) return new DateTimeOffset(start).ToUnixTimeMilliseconds();
            }
            return null;
        }
        
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
        private void TkEvents_AllowGoBackEvent(bool authorize)
        {
            _allowPressBack = authorize;
        }
        public override void OnBackPressed()
        {
            // The press is swallowed while AllowGoBackEvent has last sent false. The flag is
            // static and starts true.
            if (_allowPressBack == false) return;
            base.OnBackPressed();
        }
    }
}
