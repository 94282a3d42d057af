/*
 * Defines a taxi record stored in the Realm database, keyed by its id, and a plain fare estimate
 * that Realm does not store.
 */
using Realms;

namespace PeldaRix.Services
{
    public class TaxiDto : RealmObject
    {
        /// <summary>
        /// Realm keys each stored taxi by this id, and Required forbids null, so every record needs
        /// one.
        /// </summary>
        [PrimaryKey]
        [Required]
        public string TaxiId { get; set; }
        public double TaxiLocationLatitude { get; set; }
        public double TaxiLocationLongitude { get; set; }
        public double CrowflyDistance { get; set; }
        public string Description { get; set; }
        public TaxiVehicleDto Vehicle { get; set; }
        public string Operator { get; set; }
        public string Provider { get; set; }
        public bool IsOutsideADSArea { get; set; }
    }

    public class TaxiFareEstimationDto
    {
        public decimal Cost { get; set; }
        public decimal ApproachCharge { get; set; }
        public int Duration { get; set; }
    }
}
