using System;
using PeldaRix.Services;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;

namespace PeldaRix.Driver.Services
{
    /// <summary>
    /// Reports the driver's status and position to the server on a fixed period while the app runs; the answer to a
    /// report may hand the driver a hail.
    /// </summary>
    public class PositionService : IDriverPositionService
    {
        private static readonly TimeSpan ReportPeriod = TimeSpan.FromSeconds(10);
        private static bool _started;

        /// <summary>
        /// Starts the reports once, however often it is asked.
        /// </summary>
        public void StartPositionTracking()
        {
            if (_started) return;
            _started = true;
            _ = TkCtx.DriverService.SetDriverStatus();
            Device.StartTimer(ReportPeriod, () =>
            {
                _ = TkCtx.DriverService.SetDriverStatus();
                return true;
            });
        }

        /// <summary>
        /// Whether the position can be followed: the location permission is granted.
        /// </summary>
        public bool CheckPositionStatus()
        {
            return CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location).Result == PermissionStatus.Granted;
        }
    }
}
