/*
 * Carries the taxi identifier returned after a driver data update.
 */
namespace PeldaRix.Services
{
    public class DriverDataUpdateResponseDto
    {
        public string TaxiId { get; set; }
    }
}
