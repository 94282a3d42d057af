/*
 * Ride operations for both roles, implemented by RideService. It fetches rides and onboard data;
 * the driver stops, closes, charges and rates a ride; the traveller tips, validates payment,
 * cancels and rates.
 */
using System.Threading.Tasks;

namespace PeldaRix.Services
{
    public interface IRideService
    {
        Task<RideDto> GetRide(string rideId);
        void DriverStopRide(RideDto ride);
        void DriverCloseRide(RideDto ride);
        Task<bool> DriverProcessRidePayment(RideDto ride);
        Task<bool> TravellerProcessRideTip(RideDto ride);
        Task<bool> TravellerValidateRidePayment(string rideId);
        void DriverRateRide(string rideId, RideRateDto rate);
        void TravellerCancelRide(RideDto ride);
        void TravellerRateRide(RideDto ride, RideRateDto rate);
        Task<RideOnboardData> GetOnboardData(string rideId);
        Task GetRides();
    }
}
