/*
 * Holds the app-wide services that belong to no single role. These are the encrypted local Realm
 * setup, the device row, address lookups through the server's googleapis routes, logout, database
 * upload and purge, and serialized permission checks. The static constructor builds one
 * RealmConfiguration and one semaphore for the whole process. Cnx and UploadLocalDatabase both
 * take their key from GetEncryptionKey, so a copied file opens with the same key as the main
 * database. Logout chains push unregistering, PurgeDatabase and row removal before the server
 * call, and PushService reaches UploadLocalDatabase and PurgeDatabase through TkCtx.CommonService.
 */
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Realms;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PeldaRix.Services
{
    class CommonService : BaseService, ICommonService
    {
        /// <summary>
        /// Built once in the static constructor, before any instance exists; every Cnx read opens
        /// the database with these settings.
        /// </summary>
        private static readonly RealmConfiguration realmConfig;

        /// <summary>
        /// The key is the UTF-8 bytes of the Base64 text of the string, not the decoded bytes, so
        /// its length is that of the Base64 text. Realm accepts only a 64-byte key and needs the
        /// same bytes on every open, so changing the string or either encoding step leaves an
        /// existing database file unreadable.
        /// </summary>
        private static byte[] GetEncryptionKey()
        {
            string tmp = "REALM-ENCRYPTION-KEY-PLACEHOLDER-000000000000000";
            string b64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(tmp));
            return System.Text.Encoding.UTF8.GetBytes(b64);
        }

        /// <summary>
        /// Runs once per process before the class is first used, so the configuration and the
        /// permission semaphore exist before any instance method runs. SchemaVersion has to rise
        /// whenever a stored model class changes, or Realm refuses to open the existing file.
        /// </summary>
        static CommonService()
        {
            realmConfig = new RealmConfiguration(TkAppPaths.RealmDbPath)
            {
                SchemaVersion = 48,
                EncryptionKey = GetEncryptionKey()
            };
            _checkPermissionLocker = new SemaphoreSlim(1);
        }

        /// <summary>
        /// Each read asks Realm.GetInstance for an instance on the shared configuration; Realm
        /// instances are disposable and the caller owns the one it gets.
        /// </summary>
        public Realm Cnx => Realm.GetInstance(realmConfig);

        /// <summary>
        /// Ensures one device row exists and carries an id and a system type, then returns that
        /// row. The row is read outside the transaction and created inside it; UniqueId and
        /// SystemType are filled from the platform service only when empty. For example, a row with
        /// an id but no system type keeps its id and gets only the system type. The write runs even
        /// when nothing changes.
        /// </summary>
        public DeviceInfosDto GetOrCreateDevice()
        {
            DeviceInfosDto device = TkCtx.Db.All<DeviceInfosDto>().FirstOrDefault();

            TkCtx.Db.Write(() => {
                if (device == null)
                {
                    device = new DeviceInfosDto();
                    TkCtx.Db.Add(device);
                }
                if (string.IsNullOrEmpty(device.UniqueId))
                {
                    device.UniqueId = TkCtx.PlatformCommonService.GetDeviceUniqueId();
                }
                if (string.IsNullOrEmpty(device.SystemType))
                {
                    device.SystemType = TkCtx.PlatformCommonService.GetSystemType();
                }
            });

            return device;
        }

        public async Task<VersionsMgmtDto> GetVersionMgmtInfos(object data)
        {
            return await ApiService<VersionsMgmtDto>("version", ApiMethod.POST, data);
        }

        public async Task<IList<GooglePlaceAutocompleteDto>> SearchAddress(string search, string location, string radius)
        {
            // An empty string is rejected like null, before any request is sent.
            if (string.IsNullOrEmpty(search)) throw new ArgumentNullException(nameof(search));
            // The typed search is encoded, so a slash, question mark or hash in it can't change the
            // route; location and radius go into the path as they are.
            var url = "googleapis/" + AuthToken + "/places/autocomplete/" + Uri.EscapeDataString(search) + "/" + location + "/" + radius;
            return await ApiService<List<GooglePlaceAutocompleteDto>>(url, ApiMethod.GET);
        }

        public async Task<AddressDto> GetPlaceDetails(string placeid)
        {
            if (string.IsNullOrEmpty(placeid)) throw new ArgumentNullException(nameof(placeid));
            var url = "googleapis/" + AuthToken + "/places/details/" + placeid;
            return await ApiService<AddressDto>(url, ApiMethod.GET);
        }

        public async Task<GooglePlaceAutocompleteDto> GeocodePlace(double latitude, double longitude)
        {
            // Invariant culture keeps a dot as the decimal separator: under a French culture 48.85
            // would otherwise print as 48,85 and change the route.
            var url = "googleapis/" + AuthToken + "/geocode/" + latitude.ToString(CultureInfo.InvariantCulture) + "/" + longitude.ToString(CultureInfo.InvariantCulture);
            return await ApiService<GooglePlaceAutocompleteDto>(url, ApiMethod.GET);
        }

        public async Task<GoogleDirectionsDto> GetDirections(string originPlaceId, string destinationPlaceId)
        {
            if (string.IsNullOrEmpty(originPlaceId)) throw new ArgumentNullException(nameof(originPlaceId));
            if (string.IsNullOrEmpty(destinationPlaceId)) throw new ArgumentNullException(nameof(destinationPlaceId));
            // Both place ids go into the path unescaped, unlike the search text in SearchAddress.
            var url = "googleapis/" + AuthToken + "/directions/" + originPlaceId + "/" + destinationPlaceId;
            return await ApiService<GoogleDirectionsDto>(url, ApiMethod.GET);
        }

        public async Task<bool> Logout()
        {
            // Read before the credentials row is removed below; a user never signed in has none.
            var credentials = TkCtx.Db.All<UserCredentialsDto>().FirstOrDefault();
            string token = credentials?.AuthToken;
            // An unknown token answered 401 by the calls below asks for no second logout.
            if (credentials != null) TkCtx.Db.Write(() => credentials.RegisterCompleted = false);
            // Push unregistering and the purge run while the device and credentials rows still
            // exist; those rows are removed only afterwards.
            await TkCtx.PlatformCommonService.PushUnRegister();
            await PurgeDatabase();

            TkCtx.Db.Write(() =>
            {
                // Both tables are emptied in one transaction, so the next GetOrCreateDevice builds
                // a new device row and asks the platform for its id and system type again.
                TkCtx.Db.RemoveAll(nameof(DeviceInfosDto));
                TkCtx.Db.RemoveAll(nameof(UserCredentialsDto));
            });

            // The next user signing up in this run reads their own token and controller.
            authToken = apiBusinessController = null;
            // The route uses the token read at the start, since the credentials row is gone by
            // now; with no signed-in user that token is null.
            return await ApiService<bool>("account/" + token + "/logout", ApiMethod.GET);
        }

        public async Task<bool> UploadLocalDatabase()
        {
            //save copy of DB to temp file and upload it
            var tempFolder = TkAppPaths.AppBasePath + "Temp";
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(tempFolder);
            string tmpFile = tempFolder + "/temp.realm";
            // UWP gets a backslash separator, every other platform a slash.
            if (Device.RuntimePlatform == Device.UWP)
            {
                tmpFile = tempFolder + "\\temp.realm";
            }
            // WriteCopy writes the open database to the temp file with the same encryption key, so
            // the uploaded file needs that key to be opened.
            TkCtx.Db.WriteCopy(new RealmConfiguration(tmpFile)
            {
                EncryptionKey = GetEncryptionKey()
            });
            var dbBytes = TkFileStorage.GetFileBytes("temp.realm", "Temp");
            var url = $"{AuthToken}/common/debug/local-database";
            // The temp folder is removed whether the upload returns or throws.
            try
            {
                return await ApiService<bool>(url, ApiMethod.POST, dbBytes);
            }
            finally
            {
                Directory.Delete(tempFolder, true);
            }
        }

        public async Task<bool> PurgeDatabase()
        {
            // The task completes only after the main thread has run the write, so an awaiting
            // caller such as Logout continues once the pending cloud-save requests are gone.
            var tcs = new TaskCompletionSource<bool>();

            Device.BeginInvokeOnMainThread(() =>
            {
                TkCtx.Db.Write(() =>
                {
                    TkCtx.Db.RemoveAll(nameof(CloudSavePendingRequests));
                });
                tcs.SetResult(true);
            });

            return await tcs.Task;
        }

        /// <summary>
        /// Count 1: one permission check runs at a time, so concurrent callers wait instead of
        /// stacking permission prompts.
        /// </summary>
        private static readonly SemaphoreSlim _checkPermissionLocker;

        /// <summary>
        /// Asks the user only when the permission is not granted and askUser is true, then reads
        /// the status again. The result is true only if that second read says Granted. With askUser
        /// false, as in DriverService.SetDriverStatus, it is a silent check.
        /// </summary>
        public async Task<bool> CheckPermissions(Permission permission, bool askUser = true)
        {
            await _checkPermissionLocker.WaitAsync();
            try
            {
                if (await CrossPermissions.Current.CheckPermissionStatusAsync(permission) != PermissionStatus.Granted && askUser)
                {
                    _ = await CrossPermissions.Current.RequestPermissionsAsync(permission);
                }

                if (await CrossPermissions.Current.CheckPermissionStatusAsync(permission) != PermissionStatus.Granted)
                {
                    return false;
                }
                return true;
            }
            finally
            {
                // Released in finally, so an exception from the permission plugin does not block
                // every later check.
                _ = _checkPermissionLocker.Release();
            }
        }
    }
}
