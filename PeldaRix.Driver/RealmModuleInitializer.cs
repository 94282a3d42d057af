/*
 * Provides a 32-bit string hash helper and a separate routine that registers a fixed list of DTO
 * types with Realm's default schema. The two do not call each other. Initialize takes no input.
 */
using Realms.Schema;
using System;
using System.Runtime.CompilerServices;
using PeldaRix.Services;
using PeldaRix.Services.Dto.Traveller;


internal sealed class StringHashHelper
{
    internal static uint ComputeStringHash(string s)
    {
        uint hash = 0;
        if (s != null)
        {

            // FNV-1a style: each UTF-16 char is XORed in, then the value is multiplied, relying on
            // unchecked uint wraparound. Null returns 0, and an empty string returns this start
            // value.
            hash = 2166136261u;
            for (int i = 0; i < s.Length; i++)
            {
                hash = ((uint)s[i] ^ hash) * 16777619U;
            }

        }
        return hash;
    }
}

internal class RealmModuleInitializer
{
    public static void Initialize()
    {
        // Adds these types to Realm's default schema, so configurations that name no object
        // classes include them.
        RealmSchema.AddDefaultTypes(new Type[]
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
            typeof(PromoCodeDto),
        });
    }
}
