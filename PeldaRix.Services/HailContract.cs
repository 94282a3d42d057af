/*
 * Plain record of a hail: its status and closed flag, traveller and driver positions, two
 * addresses, a payment choice and the identifiers and phones of each party.
 */
namespace PeldaRix.Services
{
    public class HailContract
    {        
        public string HailId { get; set; }
        public string Status { get; set; }
        public bool IsClosed { get; set; }
        public double TravellerLocationLatitude { get; set; }
        public double TravellerLocationLongitude { get; set; }
        /// <summary>
        /// Precision is nullable, but latitude and longitude are plain doubles that read as 0 when
        /// they are not set.
        /// </summary>
        public double? TravellerLocationPrecision { get; set; }
        /// <summary>
        /// Declared as object, so it accepts any instance, for example an AddressContract from
        /// AddressDto.ToApiContract; the same holds for TargetAddress.
        /// </summary>
        public object TakeOffAddress { get; set; }
        public object TargetAddress { get; set; }
        /// <summary>
        /// Nullable, so an unset id stays null rather than 0.
        /// </summary>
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
    }
}
