/*
 * Adds the listed RealmObject DTOs, 24 in all, to Realm's default schema. Realm instances opened
 * without an explicit type list can then store these classes, including the rides, card aliases
 * and promo codes that the services cache. A new locally cached DTO has to be added to this list
 * to be part of that schema.
 */
using PeldaRix.Services;
using PeldaRix.Services.Dto.Traveller;

// ReSharper disable once CheckNamespace
internal class RealmModuleInitializer
{
    public static void Initialize()
    {
        // The types are added in one call. Their order in the array does not matter to the schema,
        // only their presence does.
        Realms.Schema.RealmSchema.AddDefaultTypes(new[]
        {
            typeof(AddressDto),
                    typeof(AvatarDto),
                    typeof(CloudSavePendingRequests),
                    typeof(DeviceInfosDto),
                    typeof(LocationDto),
                    typeof(SettingsDto),
                    typeof(VehicleDto),
                    typeof(VersionsMgmtDto),
                    typeof(DriverDocumentDto),
                    typeof(DriverDocumentTypeDto),
                    typeof(DriverPaperworkDto),
                    typeof(DriverStartScheduleDto),
                    typeof(DriverStatusDto),
                    typeof(HailDto),
                    typeof(NewHailDriverDataDto),
                    typeof(ComNPayCardAliasDto),
                    typeof(RideDto),
                    typeof(RideRateDto),
                    typeof(TaxiDto),
                    typeof(TaxiVehicleDto),
                    typeof(TravellerStatusDto),
                    typeof(RegistrationDataDto),
                    typeof(UserCredentialsDto),
                    typeof(PromoCodeDto)
        });
    }
}
