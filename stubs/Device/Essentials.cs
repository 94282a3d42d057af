// Stand-in for the device part of Xamarin.Essentials (the served package's netstandard build only throws):
// - Connectivity: this machine's real network state (a non-loopback interface up = Internet), unless the file named by
//   PELDARIX_NETWORK_FILE holds a NetworkAccess name (e.g. None); checked every second, changes raise ConnectivityChanged
//   on the main thread.
// - Geolocation: the position in PELDARIX_GPS ("latitude,longitude[,accuracy]", default 48.8566,2.3522,10); "off" is a
//   GPS switched off (FeatureNotEnabledException); PELDARIX_PERMISSION_LOCATION=Denied refuses it (PermissionException).
// - Launcher: writes the opened URI to the screen.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access) { NetworkAccess = access; }
        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        private static NetworkAccess _last = Read();
        private static readonly Timer Watch = new Timer(_ =>
        {
            NetworkAccess now = Read();
            if (now == _last) return;
            _last = now;
            // Android raises it on the main thread.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(now)));
        }, null, 1000, 1000);

        public static NetworkAccess NetworkAccess => Read();

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        private static NetworkAccess Read()
        {
            string file = Environment.GetEnvironmentVariable("PELDARIX_NETWORK_FILE");
            if (!string.IsNullOrEmpty(file) && File.Exists(file) && Enum.TryParse(File.ReadAllText(file).Trim(), true, out NetworkAccess forced))
                return forced;
            return NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                ? NetworkAccess.Internet : NetworkAccess.Local;
        }
    }

    public enum GeolocationAccuracy
    {
        Default,
        Lowest,
        Low,
        Medium,
        High,
        Best
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; set; }
        public TimeSpan Timeout { get; set; }
    }

    public class Location
    {
        public Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Accuracy { get; set; }
    }

    public static class Geolocation
    {
        public static async Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            // A fix is never at hand at once: the caller goes on and resumes later, as on a phone.
            await Task.Yield();
            string gps = Environment.GetEnvironmentVariable("PELDARIX_GPS");
            if (string.Equals(gps, "off", StringComparison.OrdinalIgnoreCase))
                throw new FeatureNotEnabledException("Location services are not enabled on device.");
            if (string.Equals(Environment.GetEnvironmentVariable("PELDARIX_PERMISSION_LOCATION"), "Denied", StringComparison.OrdinalIgnoreCase))
                throw new PermissionException("LocationWhenInUse permission was not granted: Denied");
            double[] v = (string.IsNullOrEmpty(gps) ? "48.8566,2.3522,10" : gps).Split(',')
                .Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return new Location(v[0], v[1]) { Accuracy = v.Length > 2 ? v[2] : (double?)null };
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message) : base(message) { }
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException(string message) : base(message) { }
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message) { }
    }

    public static class Launcher
    {
        public static Task OpenAsync(Uri uri)
        {
            Console.WriteLine("OPEN " + uri);
            return Task.CompletedTask;
        }
    }
}
