using System;
using System.IO;
using PeldaRix.Services;

namespace PeldaRix.Tests
{
    /// <summary>
    /// The setup shared by the tests that call PeldaRix.Services in-process: it keeps its database path, token and service
    /// instances in statics for the whole process, so there is one data folder, one traveller's platform and one
    /// server for the run.
    /// </summary>
    internal static class InProcess
    {
        private class TestPlatform : BasePlatformCommonService
        {
            public override string GetDeviceUniqueId() => "device-from-platform";
            public override string GetSystemType() => "Traveller";
        }

        private static bool _ready;

        private static readonly Lazy<Server> SharedServer = new Lazy<Server>(() =>
        {
            var server = new Server();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => server.Dispose();
            Environment.SetEnvironmentVariable("PELDARIX_API_URL", server.Url);
            return server;
        });

        /// <summary>
        /// The server of the run; PELDARIX_API_URL points at it once it is asked for (before that, at a dead port).
        /// </summary>
        public static Server Server => SharedServer.Value;

        public static void Init()
        {
            if (_ready) return;
            _ready = true;
            string data = Path.Combine(Path.GetTempPath(), "peldarix-inprocess-" + Guid.NewGuid());
            Directory.CreateDirectory(data);
            File.WriteAllText(Path.Combine(data, "network"), "Internet");
            Environment.SetEnvironmentVariable("PELDARIX_DATA", data);
            Environment.SetEnvironmentVariable("PELDARIX_NETWORK_FILE", Path.Combine(data, "network"));
            Environment.SetEnvironmentVariable("PELDARIX_API_URL", "http://127.0.0.1:9/");
            Xamarin.Forms.Platform.Android.HeadlessPlatform.Init();
            typeof(TkCtx).Assembly.GetType("RealmModuleInitializer").GetMethod("Initialize").Invoke(null, null);
            TkCtx.InjectModule(typeof(IPlatformCommonService), typeof(TestPlatform));
        }
    }
}
