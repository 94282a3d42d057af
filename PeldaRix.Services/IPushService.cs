/*
 * Contract for registering or unregistering a push handle and for handling received pushes.
 */
using System.Threading.Tasks;

namespace PeldaRix.Services
{
    public interface IPushService
    {
        Task<bool> RegisterDevice(string handle);

        Task<bool> UnRegisterDevice();

        Task<bool> HandleReceivedPushCode(ReceivedPushNotificationDto dto);
    }
}
