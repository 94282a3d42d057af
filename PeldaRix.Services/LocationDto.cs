/*
 * Stores a position in Realm and copies it, precision included, into a LocationContract through
 * ToApiContract.
 */
using Realms;
using System.Runtime.Serialization;

namespace PeldaRix.Services
{
    [DataContract]
    [Preserve(AllMembers = true)]
    public class LocationDto : RealmObject, ISavableDto
    {
        [DataMember]
        public double Latitude { get; set; }

        [DataMember]
        public double Longitude { get; set; }

        /// <summary>
        /// Nullable, so a missing precision stays null through ToApiContract instead of becoming 0.
        /// </summary>
        [DataMember]
        public double? Precision { get; set; }

        public object ToApiContract()
        {
            return new LocationContract
            {
                Latitude = Latitude,
                Longitude = Longitude,
                Precision = Precision
            };
        }

        [Preserve]
        public LocationDto()
        {
        }
    }
}
