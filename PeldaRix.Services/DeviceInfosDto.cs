/*
 * Stores device details in Realm and copies them into a DeviceInfosContract through ToApiContract.
 */
using Realms;
using System.Runtime.Serialization;
using Xamarin.Forms;

namespace PeldaRix.Services
{
    [DataContract]
    [Preserve(AllMembers = true)]
    public class DeviceInfosDto : RealmObject, ISavableDto
    {
        [DataMember]
        public string SystemType { get; set; }

        /// <summary>
        /// Has no setter, so it is not stored. Each read returns Device.RuntimePlatform from
        /// Xamarin.Forms for the device the code runs on, and ToApiContract sends that current
        /// value.
        /// </summary>
        [DataMember]
        public string PlatformName
        {
            get { return Device.RuntimePlatform; }
        }

        [DataMember]
        public string UniqueId { get; set; }

        [DataMember]
        public string PushHandle { get; set; }

        public object ToApiContract()
        {
            return new DeviceInfosContract
            {
                SystemType = SystemType,
                PlatformName = PlatformName,
                UniqueId = UniqueId,
                PushHandle = PushHandle,
            };
        }

        [Preserve]
        public DeviceInfosDto()
        {
        }
    }
}
