/*
 * Calls the ride endpoints of the API through ApiService, building every path from AuthToken plus
 * the ride's BusinessId or the id passed in. Reads return the server's DTO. Driver and traveller
 * actions send PUT or POST requests, and some of them carry an end timestamp or an amount inside
 * the path. The void methods start their request without awaiting it, so callers get no outcome.
 * GetRides is the only method here that writes to the local Realm store.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PeldaRix.Services.Dto.Traveller;

namespace PeldaRix.Services
{
    /// <summary>
    /// Service permettant de gérer les courses
    /// </summary>
    public class RideService : BaseService, IRideService
    {
        public async Task<RideDto> GetRide(string rideId)
        {
            return await
                ApiService<RideDto>(AuthToken + $"/rides/{rideId}", ApiMethod.GET);
        }

        /// <summary>
        /// TargetLocation must be set, since ToApiContract is called on it directly to build the
        /// request body.
        /// </summary>
        public void DriverStopRide(RideDto ride)
        {
            ApiService<bool>($"{AuthToken}/rides/driver/{ride.BusinessId}/stop", ApiMethod.PUT, ride.TargetLocation.ToApiContract());
        }

        public void DriverCloseRide(RideDto ride)
        {
            // DriverEndStatement must hold a value, because .Value throws otherwise. It goes into
            // the path as Unix seconds: an end time 100 seconds after the epoch gives
            // .../close/100.
            var unixSeconds = ride.DriverEndStatement.Value.ToUnixTimeSeconds();
            ApiService<bool>($"{AuthToken}/rides/driver/{ride.BusinessId}/close/{unixSeconds}", ApiMethod.PUT);
        }

        /// <summary>
        /// Amount.ToString follows the current culture, so under a comma-decimal culture 12.5
        /// prints as "12,5". The comma becomes a dot and the path ends in set-amount/12.5. A null
        /// Amount leaves the last segment empty.
        /// </summary>
        public async Task<bool> DriverProcessRidePayment(RideDto ride)
        {
            // On traite le montant de la course
            var amount = ride.Amount?.ToString().Replace(",", ".");

            // On l'envoie au serveur pour déclencher le paiement
            return await
                ApiService<bool>(AuthToken + $"/rides/driver/{ride.BusinessId}/set-amount/{amount}", ApiMethod.PUT);
        }



        /// <summary>
        /// Same culture handling as DriverProcessRidePayment, applied to Tip and sent to the
        /// set-tip endpoint.
        /// </summary>
        public async Task<bool> TravellerProcessRideTip(RideDto ride)
        {
            // On traite le montant du pourboire
            var amount = ride.Tip?.ToString().Replace(",", ".");

            // On l'envoie au serveur pour déclencher le paiement
            return await
                ApiService<bool>(AuthToken + $"/rides/traveller/{ride.BusinessId}/set-tip/{amount}", ApiMethod.PUT);
        }


        public async Task<bool> TravellerValidateRidePayment(string rideId)
        {
            return await
                ApiService<bool>(AuthToken + $"/rides/traveller/{rideId}/payment/validate", ApiMethod.PUT);
        }

        public void DriverRateRide(string rideId, RideRateDto rate)
        {
            // The rate is posted as its API contract to the driver rate endpoint for the given
            // ride id.
            ApiService<bool>(AuthToken + $"/rides/driver/{rideId}/rate", ApiMethod.POST, rate.ToApiContract());
        }

        public void TravellerCancelRide(RideDto ride)
        {
            // TravellerEndStatement must hold a value. It is sent as Unix seconds in the cancel
            // path.
            var unixSeconds = ride.TravellerEndStatement.Value.ToUnixTimeSeconds();
            ApiService<bool>($"{AuthToken}/rides/traveller/{ride.BusinessId}/cancel/{unixSeconds}", ApiMethod.PUT);
        }

        public void TravellerRateRide(RideDto ride, RideRateDto rate)
        {
            // Reuses TravellerEndStatement as the timestamp in the rate path, which requires it to
            // be set, and posts the rate as the request body.
            var unixSeconds = ride.TravellerEndStatement.Value.ToUnixTimeSeconds();
            ApiService<bool>($"{AuthToken}/rides/traveller/{ride.BusinessId}/rate/{unixSeconds}", ApiMethod.POST, rate.ToApiContract());
        }

        public async Task<RideOnboardData> GetOnboardData(string rideId)
        {
            return await
                ApiService<RideOnboardData>(AuthToken + $"/rides/{rideId}/data/onboard", ApiMethod.GET);
        }


        /// <summary>
        /// Caches each returned ride locally. Add with update true replaces a ride already stored
        /// under the same key instead of duplicating it. A null result leaves the store untouched.
        /// </summary>
        public async Task GetRides()
        {
            var result = 
                await ApiService<List<RideDto>>(AuthToken + $"/rides", ApiMethod.GET);

            if (result != null && result.Count >= 0)
            {
                foreach(var ride in result)
                    TkCtx.Db.Write(() =>
                    {
                        TkCtx.Db.Add(ride, true);
                    });
            }
        }
    }
}
