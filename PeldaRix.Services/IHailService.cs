using System.Threading.Tasks;
using PeldaRix.Services.Dto.Traveller;

namespace PeldaRix.Services
{
    /// <summary>
    /// Hail lifecycle: received, driver response, traveller confirmation, cancellation, boarding
    /// and driver position.
    /// </summary>
    public interface IHailService
    {

        void DeclareHailReceived(string hailId);

        Task DriverResponse(HailResponseDto dto);

        Task TravellerConfirm(HailResponseDto dto);

        void TravellerCancelHail(string hailId);

        void DriverCancelHail(string hailId, RideRateDto rate);

        /// <summary>
        /// Returns the id of the ride that starts once the customer is declared on board, or null.
        /// </summary>
        Task<string> DeclareCustomerOnBoard(string hailId);

        Task<HailDto> GetHail(string hailId);

        Task<RideDto> GetRideFromHailId(string hailId);

        Task<LocationDto> GetIncomingPosition(string hailId);
    }
}
