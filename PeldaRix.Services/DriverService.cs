/*
 * Carries the driver's side of the server API and mirrors accepted results into the local Realm:
 * registration steps, account data sync, balance, documents and cashout. SetDriverStatus and
 * CheckNewHail post the stored status row. A pending hail in their answer goes to ProcessNewHail,
 * which records it, tells the server through HailService, notifies the user and raises the hail
 * popup on the main thread. The static _processingHail flag is shared by all instances so that one
 * hail is handled at a time. StartOccupiedPeriod and StopOccupiedPeriod share a per-instance timer
 * and countdown that switches the status back to free when it runs out.
 */
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PeldaRix.Services
{
    class DriverService : BaseService, IDriverService
    {
        // to avoid multiple push hail concurrency
        private static bool _processingHail = false;

        public async Task<List<CityCodeDto>> SearchCity(string search)
        {
            // The search text is escaped, so spaces or slashes in a city name stay inside one path
            // segment; a null search makes EscapeDataString throw ArgumentNullException.
            return await ApiService<List<CityCodeDto>>("resources/city/" + Uri.EscapeDataString(search), ApiMethod.GET);
        }

        public async Task<CityCodeDto> GetCity(string code)
        {
            // The code goes into the path unescaped.
            return await ApiService<CityCodeDto>("resources/city/get/" + code, ApiMethod.GET);
        }

        public async Task<bool> Paperwork(DriverPaperworkDto dto)
        {
            // The local paperwork row is replaced only once the server accepts it.
            if (!await ApiService<bool>(AuthToken + "/drivers/register/paperwork", ApiMethod.POST, dto.ToApiContract()))
                return false;
            // Removing every row before adding keeps a single paperwork row, which RegisterVehicle
            // later reads with First.
            TkCtx.Db.Write(() =>
            {
                TkCtx.Db.RemoveAll(nameof(DriverPaperworkDto));
                _ = TkCtx.Db.Add(dto);
            });
            return true;
        }

        public async Task RegisterBasics(UserRegisterBasicsDto dto)
        {
            // The bool from the server is discarded: the credentials row is updated whatever it
            // says. First needs a credentials row and throws InvalidOperationException when there
            // is none.
            _ = await ApiService<bool>(AuthToken + "/drivers/register/basics", ApiMethod.POST, dto);
            TkCtx.Db.Write(() =>
            {
                var credentials = TkCtx.Db.All<UserCredentialsDto>().First();
                credentials.FirstName = dto.Firstname;
                credentials.LastName = dto.Lastname;
                credentials.Email = dto.Email;
            });
        }

        public async Task<bool> RegisterVehicle(VehicleDto dto)
        {
            var result = await ApiService<DriverRegisterBasicsResponseDto>(AuthToken + "/drivers/register/vehicle", ApiMethod.POST, dto.ToApiContract());
            // A null result returns false and leaves local data untouched.
            if (result == null) return false;
            TkCtx.Db.Write(() =>
            {
                // Needs the paperwork row stored by Paperwork or GetAccountData; that row receives
                // the server-issued taxi id.
                var paperwork = TkCtx.Db.All<DriverPaperworkDto>().First();
                paperwork.TaxiId = result.TaxiId;
                // A new object carries the server-issued VehicleId with every other field copied
                // from the argument; the argument itself is not stored.
                var vehicle = new VehicleDto
                {
                    VehicleId = result.VehicleId,
                    Color = dto.Color,
                    AirConditionned = dto.AirConditionned,
                    AmexAccepted = dto.AmexAccepted,
                    BabySeat = dto.BabySeat,
                    BankCheckAccepted = dto.BankCheckAccepted,
                    BikeAccepted = dto.BikeAccepted,
                    CreditCardAccepted = dto.CreditCardAccepted,
                    DvdPlayer = dto.DvdPlayer,
                    ElectricOrHybrid = dto.ElectricOrHybrid,
                    ElectronicToll = dto.ElectronicToll,
                    Engine = dto.Engine,
                    EveryDestination = dto.EveryDestination,
                    FreshDrink = dto.FreshDrink,
                    Gps = dto.Gps,
                    HealthInsuranceAgreement = dto.HealthInsuranceAgreement,
                    Horodateur = dto.Horodateur,
                    HorsePower = dto.HorsePower,
                    LastTechnicalCheck = dto.LastTechnicalCheck,
                    LicencePlate = dto.LicencePlate,
                    Luxury = dto.Luxury,
                    Manufacturer = dto.Manufacturer,
                    Model = dto.Model,
                    ModelYear = dto.ModelYear,
                    NfcCCAccepted = dto.NfcCCAccepted,
                    PetAccepted = dto.PetAccepted,
                    Rely = dto.Rely,
                    SeatsNum = dto.SeatsNum,
                    SpecialNeedVehicle = dto.SpecialNeedVehicle,
                    Tablet = dto.Tablet,
                    Taximetre = dto.Taximetre,
                    TechnicalCheckValidity = dto.TechnicalCheckValidity,
                    WiFi = dto.WiFi
                };
                // With update: true, Realm replaces a stored vehicle with the same primary key
                // instead of throwing on the duplicate.
                _ = TkCtx.Db.Add(vehicle, update: true);
            });
            return true;
        }

        public async Task<bool> RegisterStartScheduler(List<DriverStartScheduleDto> dto)
        {
            // The schedule is only sent here; it reaches the local database when GetAccountData
            // reads it back.
            if (!await ApiService<bool>(AuthToken + "/drivers/register/schedule", ApiMethod.POST, dto.ToApiContractList()))
            {
                return false;
            }

            return true;
        }

        public async Task GetAccountData()
        {
            var data = await ApiService<DriverDataUpdateDto>(AuthToken + "/drivers/account-data", ApiMethod.GET);
            // A null answer leaves all local data as it was.
            if (data == null) return;
            // All changes happen in one transaction, so an exception part way leaves none of them
            // stored.
            TkCtx.Db.Write(() =>
            {
                // FirstOrDefault gives null without a credentials row, so this needs a signed-in
                // user.
                var user = TkCtx.Db.All<UserCredentialsDto>().FirstOrDefault();
                user.FirstName = data.Basics.FirstName;
                user.LastName = data.Basics.LastName;
                user.Email = data.Basics.Email;
                user.PaymentDocumentsUploaded = data.Basics.PaymentDocumentsUploaded;
                user.TotalHailHistory = data.Basics.TotalHailHistory;

                // DriverPaperworkDto has no primary key: the single row is replaced, as Paperwork does.
                if (data.Paperwork != null) { TkCtx.Db.RemoveAll(nameof(DriverPaperworkDto)); _ = TkCtx.Db.Add(data.Paperwork); }
                // A vehicle without a VehicleId is skipped.
                if (data.Vehicle != null && !string.IsNullOrEmpty(data.Vehicle.VehicleId)) _ = TkCtx.Db.Add(data.Vehicle, update: true);

                // Schedules and documents are upserted one by one; stored rows the server no
                // longer lists are kept.
                foreach (var sched in data.StartSchedule)
                {
                    _ = TkCtx.Db.Add(sched, update: true);
                }
                foreach (var doc in data.Documents)
                {
                    // Documents are matched by Type. A stored type X with content plus an incoming
                    // X whose Content is null ends as X with the old content, so the server can
                    // omit unchanged files.
                    var stored = TkCtx.Db.All<DriverDocumentDto>().Where(d => d.Type.Equals(doc.Type)).FirstOrDefault();
                    if (stored != null && doc.Content == null)
                    {
                        doc.Content = stored.Content;
                    }
                    _ = TkCtx.Db.Add(doc, update: true);
                }
            });
        }

        public async Task<bool> AccountDataUpdate(DriverDataUpdateDto dto)
        {
            var apiResult = await ApiService<DriverDataUpdateResponseDto>(AuthToken + "/drivers/account-data", ApiMethod.PUT, dto.ToApiContract());
            // Success is any non-null answer; nothing is written locally.
            return apiResult != null;
        }

        public async Task SetDriverStatus(bool statusChanged = false)
        {
            // The permission is read without prompting the user.
            var hasLocationPermission = await TkCtx.CommonService.CheckPermissions(Plugin.Permissions.Abstractions.Permission.Location, askUser: false);
            var location = await TkLocation.GetLocation();
            // Without permission or a position, only the location flag is cleared and the server
            // hears nothing.
            if (!hasLocationPermission || location == null)
            {
                DriverStatusDto.SetLocationEnabled(false);
                return;
            }

            DriverStatusDto.SetLocationEnabled(true);

            DriverStatusDto dbStatus = DriverStatusDto.GetDbStatus();
            // The fresh position is stored before posting, so the contract sent below, and later
            // CheckNewHail calls, carry it.
            TkCtx.Db.Write(() =>
            {
                dbStatus.DeviceRecordedDate = DateTimeOffset.Now;
                dbStatus.Latitude = location.Latitude;
                dbStatus.Longitude = location.Longitude;
                dbStatus.Precision = location.Accuracy;
            });

            try
            {
                // The bool is interpolated through bool.ToString, so statusChanged true gives
                // ".../status/true/True".
                var newHail = await ApiService<DriverPendingHailDto>($"{AuthToken}/drivers/status/true/{statusChanged}", ApiMethod.POST, dbStatus.ToApiContract());
                await ProcessNewHail(newHail);
            }
            catch (Exception e)
            {
                // Any failure, in the request or in hail processing, is reported to the crash
                // tracker with user, time, system and OS, and is not rethrown.
                var SystemType = TkCtx.PlatformCommonService.GetSystemType();
                var user = TkCtx.Db.All<UserCredentialsDto>().First();
                var props = new Dictionary<string, string>
                {
                    { "User", user.FirstName + " " + user.LastName + " - " + user.Phone },
                    { "UTC Date", DateTimeOffset.UtcNow.ToString("yyyy/MM/dd HH:mm:ss") },
                    { "System", SystemType },
                    {"OS",Device.RuntimePlatform}
                };

                Crashes.TrackError(e, props);
            }
        }

        public async Task CheckNewHail()
        {
            try
            {
                var dbStatus = DriverStatusDto.GetDbStatus();
                // Reposts the stored status with its last saved position and both route flags
                // false; no new position is taken.
                var newHail = await ApiService<DriverPendingHailDto>($"{AuthToken}/drivers/status/false/false", ApiMethod.POST, dbStatus.ToApiContract());
                await ProcessNewHail(newHail);
            }
            catch (Exception e)
            {
                // Same reporting as in SetDriverStatus.
                var SystemType = TkCtx.PlatformCommonService.GetSystemType();
                var user = TkCtx.Db.All<UserCredentialsDto>().First();
                var props = new Dictionary<string, string>
                {
                    { "User", user.FirstName + " " + user.LastName + " - " + user.Phone },
                    { "UTC Date", DateTimeOffset.UtcNow.ToString("yyyy/MM/dd HH:mm:ss") },
                    { "System", SystemType },
                    {"OS",Device.RuntimePlatform}
                };

                Crashes.TrackError(e, props);
            }
        }

        /// <summary>
        /// Turns a pending hail from a status answer into local state and UI. It returns early when
        /// there is no hail, when another hail is being processed, or when this hail is already the
        /// active one.
        /// </summary>
        private async Task ProcessNewHail(DriverPendingHailDto newHail)
        {
            if (newHail == null) return;
            // No await lies between this check and setting the flag below, so two calls on one
            // thread can't both get past it.
            if (_processingHail) return;

            var dbStatus = DriverStatusDto.GetDbStatus();
            // A repeat of the active hail is dropped before the flag is taken.
            if (!string.IsNullOrEmpty(dbStatus.ActiveHailId) && dbStatus.ActiveHailId == newHail.HailId) return;

            try
            {
                _processingHail = true;
                // Once the flag is held, any active hail stops the new one; finally still clears
                // the flag.
                if (!string.IsNullOrEmpty(DriverStatusDto.GetDbStatus().ActiveHailId)) return; // j'ai deja une course

                // Order: the tunnel step and hail id are stored first, then the server is told,
                // then the user is notified and the status set to occupied.
                DriverStatusDto.SetTunnel(HailAndRideSteps.HailReceived, newHail.HailId);

                // HailService does not await this request, so its outcome does not hold up the
                // steps below.
                TkCtx.HailService.DeclareHailReceived(newHail.HailId);

                TkCtx.PlatformCommonService.SendNotification("Nouvelle course Solvavan", "Vous avez reçu une course Solvavan !", true);

                DriverStatusDto.SetStatus("occupied");

                var user = TkCtx.Db.All<UserCredentialsDto>().FirstOrDefault();

                // The hail count and the received-hail record are written in one transaction.
                TkCtx.Db.Write(() =>
                {
                    user.TotalHailHistory += 1;
                    var nhdd = new NewHailDriverDataDto
                    {
                        HailId = newHail.HailId,
                        DateReceived = newHail.RegisteredDate,
                        CrowflyDistance = newHail.CrowflyDistance,
                        Provider = newHail.Provider
                    };
                    _ = TkCtx.Db.Add(nhdd);
                });

                await Task.Delay(500); //secu: un affichage de message à 0 message sans this ne marche pas
                // The popup is raised on the main thread because it drives the UI.
                Device.BeginInvokeOnMainThread(() =>
                {
                    TkEvents.PopDriverHail(newHail.HailId);
                });
            }
            finally
            {
                // Cleared on every exit, including the early return for an active hail and any
                // exception.
                _processingHail = false;
            }
        }

        /// <summary>
        /// Per instance, unlike the static hail flag; StartOccupiedPeriod replaces it and
        /// StopOccupiedPeriod clears it.
        /// </summary>
        private Timer _occupiedTimer;
        /// <summary>
        /// Countdown counted in one-second timer ticks.
        /// </summary>
        private int _occupiedTimeout;

        /// <summary>
        /// Restarting disposes the running timer first, so the countdown starts over. The timer
        /// first fires after one second and then every second: 15 minutes gives 60 * 15 = 900
        /// ticks, about 900 seconds.
        /// </summary>
        public void StartOccupiedPeriod(int minutes = 15)
        {
            if (_occupiedTimer != null)
            {
                _occupiedTimer.Dispose();
                _occupiedTimer = null;
            }
            _occupiedTimeout = 60 * minutes;
            _occupiedTimer = new Timer(TimerCallbackHandler, null, 1000, 1000);
        }

        public void StopOccupiedPeriod()
        {
            // Without a running timer it does nothing, so a second call, or a call before any
            // start, changes no status.
            if (_occupiedTimer == null) return;
            _occupiedTimer.Dispose();
            _occupiedTimer = null;

            // si la periode occupé expire : force le passage a libre
            // recupere le status actuel

            var status = DriverStatusDto.GetDbStatus();
            // test si status libre déja défini ou en course
            if (status.Status == "free" || status.OnRide) return;
            // Any stop, whether from the countdown or a direct call, sets the status to free
            // unless it is already free or the driver is on a ride.
            DriverStatusDto.SetStatus("free");
        }

        /// <summary>
        /// Runs on a thread-pool thread once a second; the stop happens on the tick that brings the
        /// count to exactly zero.
        /// </summary>
        private void TimerCallbackHandler(object timerState)
        {
            _occupiedTimeout--;
            if (_occupiedTimeout == 0)
            {
                StopOccupiedPeriod();
            }
        }

        public async Task GetParams()
        {
            var documentsTypes = await ApiService<List<DriverDocumentTypeDto>>(AuthToken + "/drivers/documents/types", ApiMethod.GET);
            if (documentsTypes != null)
            {
                // Document types are upserted in one transaction; types the server no longer sends
                // stay stored.
                TkCtx.Db.Write(() =>
                {
                    foreach (var dt in documentsTypes)
                    {
                        _ = TkCtx.Db.Add(dt, update: true);
                    }
                });
            }
        }

        public async Task<double> GetBalance()
        {
            return await ApiService<double>(AuthToken + "/drivers/balance", ApiMethod.GET);
        }

        public async Task<bool> UploadDocument(DriverDocumentDto dto)
        {
            var apiResult = await ApiService<bool>(AuthToken + "/drivers/documents", ApiMethod.POST, dto.ToApiContract());
            // The document is flagged uploaded and upserted only on success; a failed upload
            // leaves the stored row as it was.
            if (apiResult)
            {
                dto.IsUploaded = true;
                TkCtx.Db.Write(() =>
                {
                    _ = TkCtx.Db.Add(dto, update: true);
                });
            }
            return apiResult;
        }

        public async Task<bool> UploadComNPayDocuments(ComNPayDocsUploadDto dto)
        {
            // The payment documents are posted as given, and nothing is stored locally.
            return await ApiService<bool>(AuthToken + "/drivers/iban", ApiMethod.POST, dto);
        }

        public async Task<bool> MakeCashout()
        {
            // Returns the server's bool; the balance is not refreshed here.
            return await ApiService<bool>(AuthToken + "/drivers/cashout", ApiMethod.GET);
        }
    }
}
