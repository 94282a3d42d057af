/*
 * Contract for shared services. It exposes the Realm connection, the device record and version
 * management data. It also covers address search, geocoding, directions and place details, logout,
 * uploading and purging the local database, and permission checks that prompt the user by default.
 */
using Plugin.Permissions.Abstractions;
using Realms;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PeldaRix.Services
{
    public interface ICommonService
    {
        Realm Cnx { get; }

        DeviceInfosDto GetOrCreateDevice();

        Task<VersionsMgmtDto> GetVersionMgmtInfos(object data);

        Task<IList<GooglePlaceAutocompleteDto>> SearchAddress(string search, string location, string radius);

        Task<GooglePlaceAutocompleteDto> GeocodePlace(double latitude, double longitude);

        Task<GoogleDirectionsDto> GetDirections(string originPlaceId, string destinationPlaceId);

        Task<AddressDto> GetPlaceDetails(string placeid);

        Task<bool> Logout();

        Task<bool> UploadLocalDatabase();

        Task<bool> PurgeDatabase();

        Task<bool> CheckPermissions(Permission permission, bool askUser = true);
    }
}
