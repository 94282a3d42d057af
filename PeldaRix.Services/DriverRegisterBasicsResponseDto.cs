/*
 * Carries the taxi and vehicle identifiers returned after registering driver basics.
 */
namespace PeldaRix.Services
{
    public class DriverRegisterBasicsResponseDto
    {
        public string TaxiId { get; set; }

        public string VehicleId { get; set; }
    }
}
