/*
 * Holds a driver's administrative paperwork, persisted in Realm and marked for DataContract
 * serialization on each property. ToApiContract copies all eleven fields one to one into a
 * DriverPaperworkContract, so a field added here must also be copied there to reach the API.
 */
using System.Runtime.Serialization;

using Realms;

namespace PeldaRix.Services
{
    /// <summary>
    /// With DataContract, only members marked DataMember are serialized by DataContract
    /// serializers, so a new property needs that attribute too.
    /// </summary>
    [DataContract]
    public class DriverPaperworkDto : RealmObject, ISavableDto
    {
        [DataMember]
        public string TaxiId { get; set; }
        [DataMember]
        public string AreaNumber { get; set; }
        [DataMember]
        public string ProfessionalLicence { get; set; }
        [DataMember]
        public string LicenceOwnerName { get; set; }
        [DataMember]
        public string LicenceOwnerType { get; set; }
        [DataMember]
        public string VehicleLicencePlate { get; set; }
        [DataMember]
        public string ADSInsee { get; set; }
        [DataMember]
        public string ADSNumber { get; set; }
        [DataMember]
        public string Color { get; set; }
        /// <summary>
        /// Seat count is kept as a string and passed to the contract unchanged.
        /// </summary>
        [DataMember]
        public string SeatsNum { get; set; }
        [DataMember]
        public bool Doubling { get; set; }

        public object ToApiContract() =>
            new DriverPaperworkContract
            {
                TaxiId = TaxiId,
                AreaNumber = AreaNumber,
                ProfessionalLicence = ProfessionalLicence,
                LicenceOwnerName = LicenceOwnerName,
                LicenceOwnerType = LicenceOwnerType,
                VehicleLicencePlate = VehicleLicencePlate,
                ADSInsee = ADSInsee,
                ADSNumber = ADSNumber,
                Color = Color,
                SeatsNum = SeatsNum,
                Doubling = Doubling
            };
    }
}
