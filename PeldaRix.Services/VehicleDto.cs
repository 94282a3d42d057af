/*
 * Keeps the driver's vehicle as one flat Realm row of equipment flags, counts and text, and
 * ToApiContract copies every property unchanged into a VehicleContract. The copy is written out
 * field by field, so a new property reaches the server only if it is added there as well. Realm
 * takes its column names from the property names, so renaming any property changes the stored
 * schema and needs a Realm migration.
 */
using System;
using Realms;

namespace PeldaRix.Services
{
    /// <summary>
    /// Realm record of the driver's vehicle, keyed by the server's VehicleId.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class VehicleDto : RealmObject, ISavableDto
    {
        /// <summary>
        /// Realm keeps one vehicle per VehicleId, and a second add with the same key throws unless
        /// it is done in update mode.
        /// </summary>
        [PrimaryKey]
        public string VehicleId { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        /// <summary>
        /// Each bool defaults to false, so an option that was never stored reads as absent.
        /// </summary>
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
        /// Both check dates are nullable, so an unknown date is null instead of a default value.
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
        /// These counts are plain ints, so an unset value reads 0 and cannot be told apart from an
        /// actual 0.
        /// </summary>
        public int HorsePower { get; set; }
        public int ModelYear { get; set; }
        public int SeatsNum { get; set; }
        public bool BikeAccepted { get; set; }

        /// <summary>
        /// Returns object to fit ISavableDto, and every field maps to the contract property of the
        /// same name.
        /// </summary>
        public object ToApiContract() =>
            new VehicleContract
            {
                VehicleId = VehicleId,
                Manufacturer = Manufacturer,
                Model = Model,
                ElectricOrHybrid = ElectricOrHybrid,
                CreditCardAccepted = CreditCardAccepted,
                AmexAccepted = AmexAccepted,
                PetAccepted = PetAccepted,
                BabySeat = BabySeat,
                HealthInsuranceAgreement = HealthInsuranceAgreement,
                SpecialNeedVehicle = SpecialNeedVehicle,
                WiFi = WiFi,
                AirConditionned = AirConditionned,
                Horodateur = Horodateur,
                Color = Color,
                LastTechnicalCheck = LastTechnicalCheck,
                TechnicalCheckValidity = TechnicalCheckValidity,
                ElectronicToll = ElectronicToll,
                FreshDrink = FreshDrink,
                Tablet = Tablet,
                DvdPlayer = DvdPlayer,
                Taximetre = Taximetre,
                EveryDestination = EveryDestination,
                NfcCCAccepted = NfcCCAccepted,
                Gps = Gps,
                Engine = Engine,
                Rely = Rely,
                BankCheckAccepted = BankCheckAccepted,
                Luxury = Luxury,
                LicencePlate = LicencePlate,
                HorsePower = HorsePower,
                ModelYear = ModelYear,
                SeatsNum = SeatsNum,
                BikeAccepted = BikeAccepted
            };
    }
}
