/*
 * Shows a message as an Android toast on the current activity's application context; LongAlert and
 * ShortAlert differ only in how long the toast stays.
 */
using Android.Widget;
using PeldaRix.Services;
using Plugin.CurrentActivity;

namespace PeldaRix.Driver.Services
{
    /// <summary>
    /// Short messages shown as Android toasts.
    /// </summary>
    public class ToastMessageService : IToastMessageService
    {
        public void LongAlert(string message)
        {
            Toast.MakeText(CrossCurrentActivity.Current.AppContext, message, ToastLength.Long).Show();
        }

        public void ShortAlert(string message)
        {
            Toast.MakeText(CrossCurrentActivity.Current.AppContext, message, ToastLength.Short).Show();
        }
    }
}
