/*
 * Supplies do-nothing defaults for the platform service. Every member is virtual and returns null,
 * an empty string or false, or completes without doing any work, so a derived class overrides only
 * what its platform supports.
 */
using System.IO;
using System.Threading.Tasks;

namespace PeldaRix.Services
{
    public class BasePlatformCommonService : BaseService, IPlatformCommonService
    {
        public virtual Stream GetMapPinImageStream(string pinType)
        {
            return null;
        }

        public virtual Stream BubblePinStream(string waitingTime)
        {
            return null;
        }
        
        public virtual async Task CheckSettings()
        {
        }

        public virtual async Task<bool> CheckNotificationPermission()
        {
            // no implementation
            // needed on Android >=Android 9 (API level 28)
            return false;
        }

        public virtual string GetDeviceUniqueId()
        {
            return "";
        }

        public virtual string GetPackageVersion()
        {
            return "";
        }

        /// <summary>
        /// This empty default flows into request paths. ValidatePhone, for instance, would build
        /// account/register/T//validate/1234 with an empty system segment.
        /// </summary>
        public virtual string GetSystemType()
        {
            return "";
        }

        public virtual string GetGameHTML()
        {
            return "";
        }

        public virtual Task<Stream> GetImageStreamAsync()
        {
            return null;
        }

        public virtual async Task ManageAppUpdates()
        {
        }

        public virtual async Task PushRegister()
        {
        }

        public virtual async Task PushUnRegister()
        {
        }

        /// <summary>
        /// The default drops the notification whatever title, body or isRide are passed.
        /// </summary>
        public virtual void SendNotification(string title, string body, bool isRide = false)
        {
        }
    }
}
