/*
 * Wraps the hail and ride routes for both driver and traveller. Calls whose task is discarded
 * (received and the two cancels) return before the server answers, so their results and exceptions
 * never reach the caller. The awaited calls either upsert the returned hail or ride into Realm, or
 * only hand it back to the caller.
 */
using Microsoft.AppCenter.Crashes;
using System;
using System.Threading.Tasks;

namespace PeldaRix.Services
{
    class HailService : BaseService, IHailService
    {
        public void DeclareHailReceived(string hailId)
        {
            // Called from DriverService.ProcessNewHail; because the task is discarded, a failure
            // here does not stop the hail popup.
            _ = ApiService<bool>(AuthToken + "/hails/driver/" + hailId + "/received", ApiMethod.GET);
        }

        public async Task DriverResponse(HailResponseDto dto)
        {
            var hail = await ApiService<HailDto>(AuthToken + "/hails/driver/response", ApiMethod.PUT, dto);
            // A null answer stores nothing; otherwise the returned hail replaces any stored hail
            // with the same key.
            if (hail == null) return;
            TkCtx.Db.Write(() =>
            {
                _ = TkCtx.Db.Add(hail, update: true);
            });
        }

        public async Task TravellerConfirm(HailResponseDto dto)
        {
            var hail = await ApiService<HailDto>(AuthToken + "/hails/traveller/confirm", ApiMethod.PUT, dto);
            if (hail == null) return;
            TkCtx.Db.Write(() =>
            {
                _ = TkCtx.Db.Add(hail, update: true);
            });
        }

        public void TravellerCancelHail(string hailId)
        {
            _ = ApiService<bool>(AuthToken + "/hails/traveller/" + hailId + "/cancel", ApiMethod.PUT);
        }

        public void DriverCancelHail(string hailId, RideRateDto rate)
        {
            // The local status turns free before the request is sent, whatever the server answers.
            DriverStatusDto.SetStatus("free");
            _ = ApiService<bool>(AuthToken + "/hails/driver/" + hailId + "/cancel", ApiMethod.POST, rate.ToApiContract());
        }

        public async Task<string> DeclareCustomerOnBoard(string hailId)
        {
            // A failed call gives no ride, and no ride id.
            var ride = await ApiService<RideDto>(AuthToken + "/hails/driver/declare/" + hailId + "/customer-on-board", ApiMethod.PUT);
            if (ride == null) return null;
            TkCtx.Db.Write(() =>
            {
                _ = TkCtx.Db.Add(ride, update: true);
            });
            return ride.BusinessId;
        }

        public async Task<HailDto> GetHail(string hailId)
        {
            // This and the two methods below only fetch; nothing is written locally.
            return await ApiService<HailDto>(AuthToken + "/hails/" + hailId, ApiMethod.GET);
        }

        public async Task<RideDto> GetRideFromHailId(string hailId)
        {
            return await ApiService<RideDto>(AuthToken + "/hails/traveller/" + hailId + "/get-ride", ApiMethod.GET);
        }

        public async Task<LocationDto> GetIncomingPosition(string hailId)
        {
            return await ApiService<LocationDto>(AuthToken + "/hails/" + hailId + "/incoming-position", ApiMethod.GET);
        }
    }
}
