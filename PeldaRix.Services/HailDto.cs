/*
 * Keeps a hail in the local Realm database and turns it into the HailContract sent to the server.
 * Realm persists each public auto-property as a column, and it stores the two AddressDto
 * properties as links to other Realm objects. ToApiContract copies every field one to one and
 * converts the addresses through their own ToApiContract.
 */
using Realms;

namespace PeldaRix.Services
{
    /// <summary>
    /// Realm record of a hail as the server holds it, keyed by HailId.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class HailDto : RealmObject, ISavableDto
    {
        /// <summary>
        /// Values of Status that the app compares by name.
        /// </summary>
        public enum HailStatuses
        {
            /// <summary>
            /// The member is named exactly as the value stored in Status, so its name can be
            /// compared with Status as a string; renaming it would stop matches.
            /// </summary>
            incident_customer
        }

        /// <summary>
        /// Realm keeps one hail per HailId, and adding a second object with the same key throws
        /// unless the add is done in update mode.
        /// </summary>
        [PrimaryKey]
        public string HailId { get; set; }
        public string Status { get; set; }
        public bool IsClosed { get; set; }
        public double TravellerLocationLatitude { get; set; }
        public double TravellerLocationLongitude { get; set; }
        /// <summary>
        /// A null precision means no accuracy was given, which is kept apart from a precision of 0.
        /// </summary>
        public double? TravellerLocationPrecision { get; set; }
        public AddressDto TakeOffAddress { get; set; }
        public AddressDto TargetAddress { get; set; }
        public int? SelectedPayMethodId { get; set; }
        public string PaymentProviderMethodId { get; set; }
        public string TravellerId { get; set; }
        public string TravellerPhone { get; set; }
        public double DriverLocationLatitude { get; set; }
        public double DriverLocationLongitude { get; set; }
        public double? DriverLocationPrecision { get; set; }
        public string DriverPhone { get; set; }
        public string DriverId { get; set; }
        public string Operator { get; set; }
        public string Provider { get; set; }

        /// <summary>
        /// Returns object to fit ISavableDto, so callers must cast the result. A missing address
        /// stays null in the contract instead of throwing.
        /// </summary>
        public object ToApiContract() =>
            new HailContract
            {
                HailId = HailId,
                Status = Status,
                IsClosed = IsClosed,
                TravellerLocationLatitude = TravellerLocationLatitude,
                TravellerLocationLongitude = TravellerLocationLongitude,
                TravellerLocationPrecision = TravellerLocationPrecision,
                TakeOffAddress = TakeOffAddress?.ToApiContract(),
                TargetAddress = TargetAddress?.ToApiContract(),
                SelectedPayMethodId = SelectedPayMethodId,
                PaymentProviderMethodId = PaymentProviderMethodId,
                TravellerId = TravellerId,
                TravellerPhone = TravellerPhone,
                DriverLocationLatitude = DriverLocationLatitude,
                DriverLocationLongitude = DriverLocationLongitude,
                DriverLocationPrecision = DriverLocationPrecision,
                DriverPhone = DriverPhone,
                DriverId = DriverId,
                Operator = Operator,
                Provider = Provider
            };
    }
}
