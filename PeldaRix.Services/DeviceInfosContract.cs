/*
 * Plain device record that DeviceInfosDto.ToApiContract fills with system type, platform,
 * identifier and push handle.
 */
namespace PeldaRix.Services
{
    public class DeviceInfosContract
    {
        public string SystemType { get; set; }
        public string PlatformName { get; set; }
        public string UniqueId { get; set; }
        public string PushHandle { get; set; }
    }
}
