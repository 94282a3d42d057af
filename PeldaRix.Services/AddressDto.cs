/*
 * Stores an address as a Realm object and turns it into either an AddressContract or one line of
 * text. ToApiContract copies each of the ten fields as it is. ToOneLine trims each pair and drops
 * pairs that end up empty. For example, number null, street "Main", zip "" and city null give "
 * Main" and " ". These trim to "Main" and "", so only "Main" is returned, with no stray comma.
 */
using System.Linq;
using Realms;
using System.Runtime.Serialization;

namespace PeldaRix.Services
{
    [DataContract]
    [Preserve(AllMembers = true)]
    public class AddressDto : RealmObject, ISavableDto
    {
        [DataMember]
        public string PlaceId { get; set; }

        [DataMember]
        public string StreetNumber { get; set; }

        [DataMember]
        public string Street { get; set; }

        [DataMember]
        public string ZipCode { get; set; }

        [DataMember]
        public string City { get; set; }

        [DataMember]
        public string Region { get; set; }

        [DataMember]
        public string Country { get; set; }

        [DataMember]
        public string CountryCode { get; set; }

        [DataMember]
        public double Latitude { get; set; }

        [DataMember]
        public double Longitude { get; set; }

        /// <summary>
        /// Returns a new AddressContract, a plain class with no RealmObject base, holding a copy of
        /// each persisted value.
        /// </summary>
        public object ToApiContract()
        {
            return new AddressContract
            {
                PlaceId = PlaceId,
                StreetNumber = StreetNumber,
                Street = Street,
                ZipCode = ZipCode,
                City = City,
                Region = Region,
                Country = Country,
                CountryCode = CountryCode,
                Latitude = Latitude,
                Longitude = Longitude,
            };
        }

        /// <summary>
        /// The address on one line: number and street, then zip code and city.
        /// </summary>
        public string ToOneLine() =>
            string.Join(", ", new[] { (StreetNumber + " " + Street).Trim(), (ZipCode + " " + City).Trim() }.Where(s => s.Length > 0));

        /// <summary>
        /// Realm needs a public parameterless constructor to build objects when it reads them.
        /// Preserve keeps the linker from removing it.
        /// </summary>
        [Preserve]
        public AddressDto()
        {
        }
    }
}
