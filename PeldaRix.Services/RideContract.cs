/*
 * Plain ride record: optional start and end statements from traveller and driver, take-off and
 * target places, fare, tip, payment, rating and cancel flag. HailId links the ride to its hail.
 */
using System;

namespace PeldaRix.Services
{
    public class RideContract
    {
        public string BusinessId { get; set; }
        public DateTimeOffset? TravellerStartStatement { get; set; }
        public DateTimeOffset? DriverStartStatement { get; set; }
        /// <summary>
        /// Declared as object, so it accepts any instance, for example a LocationContract. The
        /// matching address is a string here, unlike HailContract's object addresses.
        /// </summary>
        public object TakeOffLocation { get; set; }
        public string TakeOffAddress { get; set; }
        public DateTimeOffset? TravellerEndStatement { get; set; }
        public DateTimeOffset? DriverEndStatement { get; set; }
        public object TargetLocation { get; set; }
        public string TargetAddress { get; set; }
        public double? Amount { get; set; }
        public double? Tip { get; set; }
        public string PayMethodCode { get; set; }
        public string PaymentProviderMethodId { get; set; }
        /// <summary>
        /// Declared as object, so it can hold, for example, a RideRateContract.
        /// </summary>
        public object Rate { get; set; }
        public bool IsCanceled { get; set; }
        public string HailId { get; set; }
    }
}
