// Stand-in for Plugin.Permissions, not served here: the phone's answer to a permission comes from the setting
// PELDARIX_PERMISSION_<NAME> (e.g. PELDARIX_PERMISSION_LOCATION): Granted (default) or Denied.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    /// <summary>
    /// No dialog is shown here: a request prints PERMISSION asked and returns the configured
    /// answer, so the result is only ever Granted or Denied, never Unknown.
    /// </summary>
    public enum Permission
    {
        Unknown,
        Location
    }

    public enum PermissionStatus
    {
        Denied,
        Granted,
        Unknown
    }
}

namespace Plugin.Permissions
{
    public class CrossPermissions
    {
        public static CrossPermissions Current { get; } = new CrossPermissions();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            string answer = Environment.GetEnvironmentVariable("PELDARIX_PERMISSION_" + permission.ToString().ToUpperInvariant());
            return Task.FromResult(string.IsNullOrEmpty(answer) || answer.Equals("Granted", StringComparison.OrdinalIgnoreCase)
                ? PermissionStatus.Granted : PermissionStatus.Denied);
        }

        public async Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var result = new Dictionary<Permission, PermissionStatus>();
            foreach (Permission p in permissions)
            {
                Console.WriteLine("PERMISSION asked: " + p);
                result[p] = await CheckPermissionStatusAsync(p);
            }
            return result;
        }
    }
}
