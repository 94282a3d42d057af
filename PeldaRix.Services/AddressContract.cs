/*
 * Plain address record with the same ten fields as AddressDto; AddressDto.ToApiContract fills it
 * field by field, so a field added to one class must be added to the other.
 */
namespace PeldaRix.Services
{
    public class AddressContract
    {
        public string PlaceId { get; set; }
        public string StreetNumber { get; set; }
        public string Street { get; set; }
        public string ZipCode { get; set; }
        public string City { get; set; }
        public string Region { get; set; }
        public string Country { get; set; }
        public string CountryCode { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
