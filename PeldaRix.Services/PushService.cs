/*
 * Registers this device's push handle with the server, removes it, and runs server commands that
 * arrive as push codes. Codes are handled one at a time under a static semaphore. UI steps run on
 * the main thread, and a TaskCompletionSource makes the handler wait for them, so the lock stays
 * held until they end. ForcePurge and UploadDatabase reach CommonService.UploadLocalDatabase and
 * PurgeDatabase through TkCtx.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PeldaRix.Services
{
    class PushService : BaseService, IPushService
    {
        public async Task<bool> RegisterDevice(string handle)
        {
            var device = TkCtx.Db.All<DeviceInfosDto>().FirstOrDefault();
            // Without a device row, as before GetOrCreateDevice has run, nothing is sent and the
            // result is false.
            if (device == null) return false;
            // The handle is written only when it differs; the device is posted to the server on
            // every call either way.
            if (handle != device.PushHandle)
            {
                TkCtx.Db.Write(() =>
                {
                    device.PushHandle = handle;
                });
            }
            return await ApiService<bool>(AuthToken + "/notifications", ApiMethod.POST, device.ToApiContract());
        }

        public async Task<bool> UnRegisterDevice()
        {
            var device = TkCtx.Db.All<DeviceInfosDto>().FirstOrDefault();
            if (device == null) return false;
            // The stored handle goes into the path unescaped.
            return await ApiService<bool>($"{AuthToken}/notifications/{device.PushHandle}", ApiMethod.DELETE);
        }

        /// <summary>
        /// Static with count 1: one push code runs at a time across all instances.
        /// </summary>
        private readonly static SemaphoreSlim _handleReceivedPushCodeLocker = new SemaphoreSlim(1);

        public virtual async Task<bool> HandleReceivedPushCode(ReceivedPushNotificationDto dto)
        {
            await _handleReceivedPushCodeLocker.WaitAsync();

            try
            {
                // Codes are compared exactly; an unknown code does nothing and still returns true.
                if (dto.ExecCode == "a:ForceLogout")
                {
                    TaskCompletionSource<bool> logoutAwaiter = new TaskCompletionSource<bool>();
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        try
                        {
                            var msg = "Le système nécessite une déconexion de votre compte.";
                            await TkPage.DisplayAlert("Déconnexion demandée", msg, "OK");
                            // The wait ends as soon as Logout returns.
                            TkEvents.Logout();
                            logoutAwaiter.SetResult(true);
                        }
                        catch (Exception e)
                        {
                            // A failed step ends the wait too, so the lock is released.
                            logoutAwaiter.SetException(e);
                        }
                    });
                    // Awaiting rethrows any exception set on the main thread, and the catch below
                    // turns it into false.
                    await logoutAwaiter.Task;
                }
                else if (dto.ExecCode == "a:ForcePurge")
                {
                    TaskCompletionSource<bool> purgeDataAwaiter = new TaskCompletionSource<bool>();
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        try
                        {
                            var msg = "\nLe système nécessite un rafraîchissement complet de vos données.";
                            await TkPage.DisplayAlert("Action nécessaire", msg, "OK");
                            TkEvents.SetLoadingPage();
                            // Upload comes before the purge, so the uploaded copy still holds the
                            // pending cloud-save requests that the purge then removes.
                            await TkCtx.CommonService.UploadLocalDatabase();
                            await TkCtx.CommonService.PurgeDatabase();
                            purgeDataAwaiter.SetResult(true);
                        }
                        catch (Exception e)
                        {
                            // A failed step ends the wait too, so the lock is released.
                            purgeDataAwaiter.SetException(e);
                        }
                    });
                    await purgeDataAwaiter.Task;
                }
                else if (dto.ExecCode == "a:UploadDatabase")
                {
                    TaskCompletionSource<bool> uploadDatabaseAwaiter = new TaskCompletionSource<bool>();
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        try
                        {
                            var msg = "\nLe système nécessite une opération de maintenance.";
                            await TkPage.DisplayAlert("Action nécessaire", msg, "OK");
                            TkEvents.SetLoadingPage();
                            await TkCtx.CommonService.UploadLocalDatabase();
                            uploadDatabaseAwaiter.SetResult(true);
                        }
                        catch (Exception e)
                        {
                            // A failed step ends the wait too, so the lock is released.
                            uploadDatabaseAwaiter.SetException(e);
                        }
                    });
                    await uploadDatabaseAwaiter.Task;
                }
                else if (dto.ExecCode == "a:ResetStatus")
                {
                    TkCtx.Db.Write(() =>
                    {
                        // Every stored status row is removed in one transaction.
                        TkCtx.Db.RemoveAll(nameof(DriverStatusDto));
                    });
                    // Navigation is not awaited, so the lock is released before the pop to root
                    // finishes.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await TkPage.Navigation.PopToRootAsync();
                    });
                }

                // True means no exception was raised, not that a known code ran.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                _ = _handleReceivedPushCodeLocker.Release();
            }
        }

    }
}
