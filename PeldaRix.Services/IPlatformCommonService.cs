/*
 * Contract for platform-specific features: map pin and bubble pin image streams, device id, system
 * type and package version, game HTML, app updates, push registration and unregistration, local
 * notifications, and checks on settings and notification permission.
 */
using System.IO;
using System.Threading.Tasks;

namespace PeldaRix.Services
{
    public interface IPlatformCommonService
    {
        Stream GetMapPinImageStream(string pinType);

        string GetDeviceUniqueId();

        string GetSystemType();

        string GetPackageVersion();

        string GetGameHTML();

        Task ManageAppUpdates();

        Task PushRegister();

        Task PushUnRegister();

        void SendNotification(string title, string body, bool isRide = false);

        Task CheckSettings();

        Task<bool> CheckNotificationPermission();

        Task<Stream> GetImageStreamAsync();

        Stream BubblePinStream(string waitingTime);
    }
}
