/*
 * Plain position record; latitude and longitude default to 0, and Precision may be null.
 */
namespace PeldaRix.Services
{
    public class LocationContract
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Precision { get; set; }
    }
}
