/*
 * Asks Xamarin.Essentials for the device position with default accuracy and a one-second timeout.
 * Instead of throwing, it returns null when location is unsupported, disabled, not permitted or
 * fails for any other reason.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace PeldaRix.Services
{
    public class TkLocation
    {
        /// <summary>
        /// https://stackoverflow.com/questions/55082125/xamarin-forms-xamarin-essentials-getting-gps-coordinates
        /// </summary>
        public static async Task<Location> GetLocation()
        {
            Location location = null;
            try
            {
                // Every exception is swallowed below, so callers see only null and cannot tell
                // which cause applied.
                GeolocationRequest request = new GeolocationRequest(GeolocationAccuracy.Default, TimeSpan.FromSeconds(1.0));
                location = await Geolocation.GetLocationAsync(request);
            }
            catch (FeatureNotSupportedException fnsEx)
            {
            }
            catch (FeatureNotEnabledException fneEx)
            {
            }
            catch (PermissionException pEx)
            {
            }
            catch (Exception ex)
            {
                // Unable to get location
            }
            return location;
        }
    }
}
