/*
 * Keeps a ride and its passenger rating in Realm and rebuilds the contracts sent to the server.
 * RideDto links its location, rate and hail records as Realm objects. Its ToApiContract converts
 * the nested locations and the rate through their own ToApiContract, and leaves each one null when
 * it is absent. RideRateDto copies its three fields.
 */
using System;
using Realms;

namespace PeldaRix.Services
{
    /// <summary>
    /// Realm record of a ride, keyed by BusinessId, with the hail it came from.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class RideDto : RealmObject, ISavableDto
    {
        [PrimaryKey]
        public string BusinessId { get; set; }
        /// <summary>
        /// Each statement time is nullable, so a start or an end that has not been stated yet is
        /// null instead of a default date.
        /// </summary>
        public DateTimeOffset? TravellerStartStatement { get; set; }
        public DateTimeOffset? DriverStartStatement { get; set; }
        public LocationDto TakeOffLocation { get; set; }
        /// <summary>
        /// Unlike in HailDto, the addresses here are plain strings, kept next to separate location
        /// records.
        /// </summary>
        public string TakeOffAddress { get; set; }
        public DateTimeOffset? TravellerEndStatement { get; set; }
        public DateTimeOffset? DriverEndStatement { get; set; }
        public LocationDto TargetLocation { get; set; }
        public string TargetAddress { get; set; }
        public double? Amount { get; set; }
        public double? Tip { get; set; }
        /// <summary>
        /// ESP (cash), CB (card) or InApp.
        /// </summary>
        public string PayMethodCode { get; set; }
        public string PaymentProviderMethodId { get; set; }
        public RideRateDto Rate { get; set; }
        public bool IsCanceled { get; set; }
        /// <summary>
        /// HailId is kept beside the Hail link. ToApiContract sends only HailId, never the linked
        /// hail.
        /// </summary>
        public string HailId { get; set; }
        public HailDto Hail { get; set; }

        public object ToApiContract() =>
            new RideContract
            {
                BusinessId = BusinessId,
                TravellerStartStatement = TravellerStartStatement,
                DriverStartStatement = DriverStartStatement,
                TakeOffLocation = TakeOffLocation?.ToApiContract(),
                TakeOffAddress = TakeOffAddress,
                TravellerEndStatement = TravellerEndStatement,
                DriverEndStatement = DriverEndStatement,
                TargetLocation = TargetLocation?.ToApiContract(),
                TargetAddress = TargetAddress,
                Amount = Amount,
                Tip = Tip,
                PayMethodCode = PayMethodCode,
                PaymentProviderMethodId = PaymentProviderMethodId,
                Rate = Rate?.ToApiContract(),
                IsCanceled = IsCanceled,
                HailId = HailId
            };
    }

    [Preserve(AllMembers = true)]
    public class RideRateDto : RealmObject, ISavableDto
    {
        /// <summary>
        /// Rate is a plain int, so an unset rate reads 0.
        /// </summary>
        public int Rate { get; set; }
        public string Reason { get; set; }
        public string Comment { get; set; }

        public object ToApiContract() =>
            new RideRateContract { Rate = Rate, Reason = Reason, Comment = Comment };
    }
}
