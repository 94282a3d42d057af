/*
 * Startup activity shown first when the app launches. It copies ExecCode and HailId from the
 * launch intent's extras into AppRoot.PendingNotification, then starts MainActivity. It stores the
 * data only when both values are present, so another part of the app can act on it later.
 */
using System;
using System.Text;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Plugin.CurrentActivity;
using System.Threading;
using Xamarin.Forms;
using PeldaRix.Services;
using PeldaRix.Driver.Services;

namespace PeldaRix.Driver.Droid
{
    /// <summary>
    /// NoHistory removes this activity from the back stack once MainActivity starts, so Back does
    /// not return to the splash screen.
    /// </summary>
    [Activity(Theme = "@style/MainTheme.Splash", MainLauncher = true, NoHistory = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class SplashScreenActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            RequestedOrientation = ScreenOrientation.Portrait;

            Window.AddFlags(WindowManagerFlags.KeepScreenOn);
            
            if (Intent.Extras != null)
            {
                Bundle bundleData = Intent.Extras;
                ReceivedPushNotificationDto receivedPushNotificationDto = new ReceivedPushNotificationDto();
                foreach (var key in bundleData.KeySet())
                {
                    // Keys are compared in lower case, so "execcode" and "ExecCode" both match. If
                    // a key appears more than once, the last match wins.
                    if (key.ToLower() == "ExecCode".ToLower())
                        receivedPushNotificationDto.ExecCode = bundleData.GetString(key);

                    if (key.ToLower() == "HailId".ToLower())
                        receivedPushNotificationDto.HailId= bundleData.GetString(key);
                }
               
                // A notification is queued only when both values are non-empty; otherwise the
                // extras are ignored.
                if (!string.IsNullOrEmpty(receivedPushNotificationDto.ExecCode) && !string.IsNullOrEmpty(receivedPushNotificationDto.HailId))
                    AppRoot.PendingNotification = receivedPushNotificationDto;
            }
            
            // Sleeps on the UI thread for half a second while the splash theme is showing, then
            // starts MainActivity.
            Thread.Sleep(500);
            StartActivity(typeof(MainActivity));
        }
    }

    
}
