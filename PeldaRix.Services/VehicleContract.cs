/*
 * Plain vehicle record: identity, make and model, many yes/no equipment and acceptance flags,
 * meter and engine strings, optional technical check times, and integer power, year and seat
 * count.
 */
using System;

namespace PeldaRix.Services
{
    public class VehicleContract
    {
        public string VehicleId { get; set; }

        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public bool ElectricOrHybrid { get; set; }
        public bool CreditCardAccepted { get; set; }
        public bool AmexAccepted { get; set; }
        public bool PetAccepted { get; set; }
        public bool BabySeat { get; set; }
        public bool HealthInsuranceAgreement { get; set; }
        public bool SpecialNeedVehicle { get; set; }
        public bool WiFi { get; set; }
        public bool AirConditionned { get; set; }
        public string Horodateur { get; set; }
        public string Color { get; set; }
        /// <summary>
        /// Nullable, unlike the flags, so an unknown check time stays null. Every bool here reads
        /// as false when not set.
        /// </summary>
        public DateTimeOffset? LastTechnicalCheck { get; set; }
        public DateTimeOffset? TechnicalCheckValidity { get; set; }
        public bool ElectronicToll { get; set; }
        public bool FreshDrink { get; set; }
        public bool Tablet { get; set; }  
        public bool DvdPlayer { get; set; }
        public string Taximetre { get; set; }
        public bool EveryDestination { get; set; }
        public bool NfcCCAccepted { get; set; }
        public bool Gps { get; set; }
        public string Engine { get; set; }
        public bool Rely { get; set; }
        public bool BankCheckAccepted { get; set; }
        public bool Luxury { get; set; }
        public string LicencePlate { get; set; }
        /// <summary>
        /// HorsePower, ModelYear and SeatsNum are non-nullable ints, so an unset value reads as 0,
        /// not as missing.
        /// </summary>
        public int HorsePower { get; set; }
        public int ModelYear { get; set; }
        public int SeatsNum { get; set; }
        public bool BikeAccepted { get; set; }  
    }
}
