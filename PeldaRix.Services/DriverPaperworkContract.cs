/*
 * Plain record of a driver's paperwork identifiers and vehicle details, all strings except the
 * Doubling flag.
 */
namespace PeldaRix.Services
{
    public class DriverPaperworkContract
    {
        public string TaxiId { get; set; }
        public string AreaNumber { get; set; }
        public string ProfessionalLicence { get; set; }
        public string LicenceOwnerName { get; set; }
        public string LicenceOwnerType { get; set; }
        public string VehicleLicencePlate { get; set; }
        public string ADSInsee { get; set; }
        public string ADSNumber { get; set; }
        public string Color { get; set; }
        /// <summary>
        /// A string here but an int in VehicleContract.SeatsNum, so moving a value between the two
        /// needs a conversion.
        /// </summary>
        public string SeatsNum { get; set; }
        public bool Doubling { get; set; }
    }
}
