/*
 * Realm-stored promotion code whose required Code string is its primary key.
 */
using Realms;

namespace PeldaRix.Services.Dto.Traveller
{
    public class PromoCodeDto : RealmObject
    {
        [PrimaryKey, Required]
        public string Code { get; set; }
    }
}
