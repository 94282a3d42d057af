/*
 * Rating of a ride: an integer score with reason and comment text.
 */
namespace PeldaRix.Services
{
    public class RideRateContract
    {
        public int Rate { get; set; }
        public string Reason { get; set; }
        public string Comment { get; set; }
    }
}
