/*
 * Implements the traveller side against the API and keeps part of the answers in the local Realm
 * store TkCtx.Db. Registration saves the entered names on the stored credentials before posting,
 * and flags completion only when the server accepts. Account sync overwrites those names and then
 * refreshes promo codes and card aliases. Those two are added locally only when their key is not
 * stored yet. Taxi searches return an empty list without any request when there is no internet
 * access.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using PeldaRix.Services.Dto.Traveller;
using Xamarin.Essentials;

namespace PeldaRix.Services
{
    public class TravellerService : BaseService, ITravellerService
    {
        public async Task<bool> RegisterBasics(UserRegisterBasicsDto dto)
        {
            // First throws when no UserCredentialsDto is stored, so a credentials record must
            // exist before registration.
            var credentials = TkCtx.Db.All<UserCredentialsDto>().First();
            // On sauvegarde dans la base sql local comme la requête
            // peut prendre du temps
            TkCtx.Db.Write(() =>
            {
                // Realm objects can be changed only inside a write transaction, which is why these
                // assignments sit in Write.
                credentials.FirstName = dto.Firstname;
                credentials.LastName = dto.Lastname;
                credentials.Email = dto.Email;
            });

            // On failure, false is returned with the names already saved locally and
            // RegisterCompleted left as it was.
            var result = await ApiService<bool>(this.AuthToken + "/travellers/register/basics", ApiMethod.POST, dto);
            if (!result) return result;

            // Indique que l'inscription est terminée,
            // permet de passer sur le dashboard directement depuis le login
            TkCtx.Db.Write(() =>
            {
                credentials.RegisterCompleted = true;
            });

            return true;
        }

        public async Task<HailDto> RegisterHails(HailDto dto)
        {
            // The hail is sent as its API contract, and the server's HailDto is returned to the
            // caller.
            return await
                ApiService<HailDto>(this.AuthToken + "/hails/register/solvavan", ApiMethod.POST, dto.ToApiContract());
        }

        public async Task GetAccountData()
        {
            var data = await
                ApiService<UserRegisterBasicsDto>(this.AuthToken + "/travellers/account-data", ApiMethod.GET);

            // A null answer returns early and also skips the promo code and card alias refresh
            // below.
            if (data == null) return;

            TkCtx.Db.Write(() =>
            {
                // FirstOrDefault gives null when no credentials are stored, so these assignments
                // need a stored record.
                var credentials = TkCtx.Db.All<UserCredentialsDto>().FirstOrDefault();
                credentials.FirstName = data.Firstname;
                credentials.LastName = data.Lastname;
                credentials.Email = data.Email;
            });

            // Promo codes are refreshed before card aliases, each awaiting its own request.
            await GetPromoCode();

            await GetCardAlias();
        }

        public async Task<List<TaxiDto>> GetTaxis(double lat, double lon)
        {
            // Only full Internet access counts; ConstrainedInternet, Local, None or Unknown return
            // an empty list without calling the server.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                return new List<TaxiDto>();

            // InvariantCulture keeps a dot as decimal separator, so lat 45.75 and lon 4.85 give
            // /travellers/taxis/45.75/4.85/wide even under a comma culture.
            return await
                ApiService<List<TaxiDto>>(this.AuthToken + $"/travellers/taxis/{lat.ToString(CultureInfo.InvariantCulture)}/{lon.ToString(CultureInfo.InvariantCulture)}/wide", ApiMethod.GET);
        }

        public async Task<List<TaxiDto>> GetTaxisToOrder(double fromLat, double fromLon, double toLat, double toLon)
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                return new List<TaxiDto>();

            // Same invariant formatting for both points, giving a path of the form
            // taxis/fromLat/fromLon/to/toLat/toLon.
            return await
                ApiService<List<TaxiDto>>(this.AuthToken + $"/travellers/taxis/{fromLat.ToString(CultureInfo.InvariantCulture)}/{fromLon.ToString(CultureInfo.InvariantCulture)}/to/{toLat.ToString(CultureInfo.InvariantCulture)}/{toLon.ToString(CultureInfo.InvariantCulture)}", ApiMethod.GET);
        }

        public async Task<TaxiFareEstimationDto> GetEstimation(string from, string to)
        {
            // from and to are placed in the path exactly as given.
            return await
                ApiService<TaxiFareEstimationDto>(this.AuthToken + $"/estimation/{from}/{to}", ApiMethod.GET);
        }

        public async Task<TaxiFareEstimationDto> GetEstimationApproach(ApproachEstimationDto dto)
        {
            return await
                ApiService<TaxiFareEstimationDto>(this.AuthToken + "/estimation/approach", ApiMethod.POST, dto);
        }

        public async Task<bool> UploadAvatar(AvatarDto dto)
        {
            return await
                ApiService<bool>(this.AuthToken + $"/travellers/avatar", ApiMethod.POST, dto);
        }

        public async Task<ComNPayCardAliasDto> CreateCardAlias(UserCardDto dto)
        {
            return await
                ApiService<ComNPayCardAliasDto>(this.AuthToken + "/travellers/cardalias", ApiMethod.POST,dto);
        }

        public async Task RemoveCardAlias(string reference)
        {
            var result = await ApiService<bool>(this.AuthToken + $"/travellers/cardalias/remove/{reference}",
                ApiMethod.PUT);

            // The local copy is removed only after the server reports success. Find looks the card
            // up by its Reference key, and a reference not stored locally is simply ignored.
            if (result)
            {
                var localCard = TkCtx.Db.Find<ComNPayCardAliasDto>(reference);

                if (localCard != null)
                {
                    TkCtx.Db.Write(() =>
                    {
                        TkCtx.Db.Remove(localCard);
                    });
                }
            }
        }

        /// <summary>
        /// Merges the server's card aliases into the local store and then makes sure a preferred
        /// card exists. Cards stored locally but missing from the answer are left in place. A null
        /// answer changes nothing.
        /// </summary>
        public async Task GetCardAlias()
        {
            var result = await ApiService<List<ComNPayCardAliasDto>>(this.AuthToken + $"/travellers/cardalias", ApiMethod.GET);

            if (result != null)
            {
                foreach (var card in result)
                {
                    // When the server returns exactly one card, it is marked preferred before it
                    // is stored.
                    if(result.Count == 1)
                        card.PreferredReference = true;
                  
                    // Cards already stored under the same Reference are skipped, so their local
                    // fields, PreferredReference included, are kept. The flag set just above is
                    // then lost for such a card.
                    if (TkCtx.Db.Find<ComNPayCardAliasDto>(card.Reference) == null)
                    {
                        TkCtx.Db.Write(() =>
                        {
                            TkCtx.Db.Add(card,true);
                        });
                    }
                }

                // If no stored card is preferred, the last card returned by All is marked. For
                // example, the server returns cards A and B, neither stored nor flagged: both are
                // added, then one of them becomes preferred.
                if(TkCtx.Db.All<ComNPayCardAliasDto>().Where(x=>x.PreferredReference).FirstOrDefault() == null)
                {
                    var localCard = TkCtx.Db.All<ComNPayCardAliasDto>().LastOrDefault();

                    if (localCard != null)
                    {
                        TkCtx.Db.Write(() =>
                        {
                            localCard.PreferredReference = true;
                            
                        });
                    }
                }
            }
        }

        public async Task<bool> AddPromoCode(string code)
        {
            var result = 
                await ApiService<bool>(AuthToken + $"/travellers/promocode/{code}", ApiMethod.POST);

            // Stored only once the server accepts the code; a code already cached is updated.
            if (result)
            {
                TkCtx.Db.Write(() =>
                {
                    TkCtx.Db.Add(new PromoCodeDto { Code = code }, true);
                });
            }

            return result;
        }

        /// <summary>
        /// Adds only codes that are not stored yet. A null or empty answer changes nothing, and
        /// local codes missing from the answer stay.
        /// </summary>
        public async Task GetPromoCode()
        {
            var result = await ApiService<List<PromoCodeDto>>(this.AuthToken + $"/travellers/promocode", ApiMethod.GET);

            if (result != null && result.Count > 0)
            {
                foreach (var promoCode in result)
                {
                    if (TkCtx.Db.Find<PromoCodeDto>(promoCode.Code) == null)
                    {
                        TkCtx.Db.Write(() =>
                        {
                            TkCtx.Db.Add(promoCode,true);
                        });
                    }
                }
            }
        }
    }
}
