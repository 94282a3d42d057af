/*
 * Hosts the Xamarin.Forms application and hands start-up to AppRootVm, which it sets as binding
 * context. OnStart starts App Center analytics and crash reporting, and OnSleep/OnResume track
 * whether the app is in the background. On resume, a registered driver's location permission is
 * checked again and position tracking is restarted. Then either a notification that arrived
 * meanwhile is handled, or, during a ride, the ride screens are restored through
 * AppRootVm.ManageRideTunnel.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

using Plugin.Permissions.Abstractions;
using Realms;
using System;
using System.Linq;

using PeldaRix.Services;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace PeldaRix.Driver
{
    public class AppRoot : Application
    {
        /// <summary>
        /// Set in OnSleep and cleared in OnResume; being static, it can be read without an AppRoot
        /// instance.
        /// </summary>
        public static bool IsOnSleep;

        /// <summary>
        /// Notification waiting to be handled. OnResume and AppRootVm start-up consume it and reset
        /// it to null, and during a ride they drop it unhandled.
        /// </summary>
        public static ReceivedPushNotificationDto PendingNotification;

        public AppRoot()
        {
            // Only the colour that pages read from the application; the styles stay page by page.
            Resources.Add("MainTextColor", new SolvavanStyles()["MainTextColor"]);
            // The view model builds MainPage and queues start-up, so it is created after
            // MainTextColor is in the resources.
            BindingContext = new AppRootVm(this);
        }

        protected override void OnStart()
        {
            AppCenter.Start("android=YOUR_ANDROID_APP_SECRET;ios=YOUR_IOS_APP_SECRET;", typeof(Analytics), typeof(Crashes));
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
            IsOnSleep = true;
        }

        protected override void OnResume()
        {
            IsOnSleep = false;

            // Handle when your app resumes
            var creds = TkCtx.Db.All<UserCredentialsDto>().FirstOrDefault();
            // Without stored credentials or a completed registration there is nothing to check or
            // restore.
            if (creds is null || creds.RegisterCompleted == false)
            {
                return;
            }

            Device.BeginInvokeOnMainThread(async () =>
            {
                if ((await TkCtx.CommonService.CheckPermissions(Permission.Location, true)) == false)
                {
                    await TkPage.DisplayAlert("", "La géolocalisation est indispensable pour vous envoyer des courses.\nNous ne sommes pas en mesure de vous rendre disponible sans cette autorisation.", "OK");
                    return;
                }
                else
                {
                    //Restart Geoloc tracking in case it was killed in background
                    if (await TkCtx.PlatformCommonService.CheckNotificationPermission())
                    {
                        TkCtx.DriverPositionService.StartPositionTracking();
                    }

                    var status = DriverStatusDto.GetDbStatus();
                    // A pending notification is handled only outside a ride; during a ride it is
                    // discarded and the current ride step's screen is restored instead.
                    if (status.OnRide is false &&
                        PendingNotification is not null)
                    {
                        await TkCtx.PushService.HandleReceivedPushCode(PendingNotification);
                        PendingNotification = null;
                        return;
                    }
                    else if (status.OnRide)
                    {
                        if (PendingNotification is not null)
                        {
                            PendingNotification = null;
                        }
                        ((AppRootVm)BindingContext).ManageRideTunnel();
                        return;
                    }
                }
            });
        }
    }
}
