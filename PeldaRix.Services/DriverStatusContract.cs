/*
 * Plain record of a driver's status and position at a device-recorded time, with nullable
 * precision and the identifiers of the active hail and ride.
 */
using System;

namespace PeldaRix.Services
{
    public class DriverStatusContract
    {
        public string Status { get; set; }
        public bool OnRide { get; set; }
        public DateTimeOffset DeviceRecordedDate { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Precision { get; set; }
        public string ActiveHailId { get; set; }
        public string ActiveRideId { get; set; }
    }
}
