/*
 * Registers a fixed list of 24 model types as Realm's default schema. It must run before any Realm
 * is opened, because only the types listed here are part of the default schema that later Realm
 * instances use. For example, TkCtx.Db.Find<SettingsDto> in the platform service relies on
 * SettingsDto being in this list.
 */
using Realms;
using System;
using System.Linq;
using System.Runtime.Versioning;

/// <summary>
///  Used by Realm. Due to Fody's NoModule recommendation, we need to call this from C#.
/// </summary>
internal class RealmModuleInitializer
{
    /// <summary>
    /// Static and takes no arguments, so it can be called once from app startup before the database
    /// is first used.
    /// </summary>
    public static void Initialize()
    {
        // Adding a new stored DTO means adding its type here; otherwise the default schema leaves
        // it out.
        Realms.Schema.RealmSchema.AddDefaultTypes(new Type[]
            {
                typeof(PeldaRix.Services.AddressDto),
                typeof(PeldaRix.Services.AvatarDto),
                typeof(PeldaRix.Services.CloudSavePendingRequests),
                typeof(PeldaRix.Services.DeviceInfosDto),
                typeof(PeldaRix.Services.LocationDto),
                typeof(PeldaRix.Services.SettingsDto),
                typeof(PeldaRix.Services.VehicleDto),
                typeof(PeldaRix.Services.VersionsMgmtDto),
                typeof(PeldaRix.Services.DriverDocumentDto),
                typeof(PeldaRix.Services.DriverDocumentTypeDto),
                typeof(PeldaRix.Services.DriverPaperworkDto),
                typeof(PeldaRix.Services.DriverStartScheduleDto),
                typeof(PeldaRix.Services.DriverStatusDto),
                typeof(PeldaRix.Services.HailDto),
                typeof(PeldaRix.Services.NewHailDriverDataDto),
                typeof(PeldaRix.Services.ComNPayCardAliasDto),
                typeof(PeldaRix.Services.RideDto),
                typeof(PeldaRix.Services.RideRateDto),
                typeof(PeldaRix.Services.TaxiDto),
                typeof(PeldaRix.Services.TaxiVehicleDto),
                typeof(PeldaRix.Services.TravellerStatusDto),
                typeof(PeldaRix.Services.RegistrationDataDto),
                typeof(PeldaRix.Services.UserCredentialsDto),
                typeof(PeldaRix.Services.Dto.Traveller.PromoCodeDto)
            });
    }
}
