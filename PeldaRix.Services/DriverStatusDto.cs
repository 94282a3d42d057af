using System;
using System.Linq;
using Realms;

namespace PeldaRix.Services
{
    /// <summary>
    /// Realm record of the driver's status, position and current hail or ride (the tunnel); one row.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class DriverStatusDto : RealmObject, ISavableDto
    {
        /// <summary>
        /// free, occupied or oncoming.
        /// </summary>
        public string Status { get; set; }
        public bool LocationEnabled { get; set; }
        public bool OnRide { get; set; }
        public string ActiveHailId { get; set; }
        public string ActiveRideId { get; set; }
        /// <summary>
        /// Name of a HailAndRideSteps value: the screen the driver is on.
        /// </summary>
        public string HailOrRideStep { get; set; }
        public DateTimeOffset? HailOrRideDateSet { get; set; }
        public DateTimeOffset DeviceRecordedDate { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Precision { get; set; }

        public object ToApiContract() =>
            new DriverStatusContract
            {
                Status = Status,
                OnRide = OnRide,
                DeviceRecordedDate = DeviceRecordedDate,
                Latitude = Latitude,
                Longitude = Longitude,
                Precision = Precision,
                ActiveHailId = ActiveHailId,
                ActiveRideId = ActiveRideId
            };

        public static DriverStatusDto GetDbStatus()
        {
            var db = TkCtx.Db;
            DriverStatusDto status = db.All<DriverStatusDto>().FirstOrDefault();
            if (status == null)
            {
                status = new DriverStatusDto();
                db.Write(() => db.Add(status));
            }
            return status;
        }

        /// <summary>
        /// Stores the status, reports the change to the server and turns the home screen's button.
        /// </summary>
        public static void SetStatus(string status)
        {
            var dbStatus = GetDbStatus();
            TkCtx.Db.Write(() => dbStatus.Status = status);
            _ = TkCtx.DriverService.SetDriverStatus(true);
            TkEvents.UpdateAvailabilityDisplay();
        }

        public static void SetLocationEnabled(bool enabled)
        {
            var dbStatus = GetDbStatus();
            TkCtx.Db.Write(() => dbStatus.LocationEnabled = enabled);
        }

        /// <summary>
        /// Records the screen of the hail or ride the driver is on; the id, when given, is the hail's for a Hail step and
        /// the ride's for a Ride step.
        /// </summary>
        public static void SetTunnel(HailAndRideSteps step, string id = null)
        {
            var dbStatus = GetDbStatus();
            TkCtx.Db.Write(() =>
            {
                dbStatus.OnRide = true;
                dbStatus.HailOrRideStep = step.ToString();
                dbStatus.HailOrRideDateSet = DateTimeOffset.Now;
                if (id == null) return;
                if (step.ToString().StartsWith("Ride"))
                    dbStatus.ActiveRideId = id;
                else
                    dbStatus.ActiveHailId = id;
            });
        }

        public static void KillTunnel()
        {
            var dbStatus = GetDbStatus();
            TkCtx.Db.Write(() =>
            {
                dbStatus.OnRide = false;
                dbStatus.HailOrRideStep = null;
                dbStatus.HailOrRideDateSet = null;
                dbStatus.ActiveHailId = null;
                dbStatus.ActiveRideId = null;
            });
        }
    }
}
