/*
 * Traveller-side contract, implemented by TravellerService. It covers registration, hail
 * registration and account data sync, plus taxi searches around a point or along a trip. It also
 * covers fare estimates, avatar upload, creating, removing and syncing card aliases, and promo
 * codes. In TravellerService, GetAccountData also refreshes promo codes and then card aliases.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PeldaRix.Services.Dto.Traveller;

namespace PeldaRix.Services
{
    public interface ITravellerService
    {
        Task<bool> RegisterBasics(UserRegisterBasicsDto dto);
        Task<HailDto> RegisterHails(HailDto dto);
        Task GetAccountData();
        Task<List<TaxiDto>> GetTaxis(double lat, double lon);
        Task<List<TaxiDto>> GetTaxisToOrder(double fromLat, double fromLon, double toLat, double toLon);
        Task<TaxiFareEstimationDto> GetEstimation(string from, string to);
        Task<TaxiFareEstimationDto> GetEstimationApproach(ApproachEstimationDto dto);
        Task<bool> UploadAvatar(AvatarDto dto);
        Task<ComNPayCardAliasDto> CreateCardAlias(UserCardDto dto);
        /// <summary>
        /// The card alias's reference, which is also the local lookup key.
        /// </summary>
        Task RemoveCardAlias(string reference);
        Task GetCardAlias();
        Task<bool> AddPromoCode(string code);
        Task GetPromoCode();
    }
}
