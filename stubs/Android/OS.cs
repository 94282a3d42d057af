// Stand-in for Android.OS, Android.Telephony and Android.Media: bundles, the process, and the device's answers
// (battery optimisation, SDK level, call state) from the PELDARIX_... settings.
using System;
using System.Collections.Generic;

namespace Android.OS
{
    public class Bundle
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();
        public ICollection<string> KeySet() => values.Keys;
        public string GetString(string key) => values.TryGetValue(key, out string value) ? value : null;
        public void PutString(string key, string value) => values[key] = value;
    }

    [Flags]
    public enum WakeLockFlags { Partial = 1 }

    public class PowerManager
    {
        /// <summary>
        /// packageName is ignored here, while Android answers for the named package.
        /// </summary>
        public bool IsIgnoringBatteryOptimizations(string packageName) => !DeviceSettings.Flag("PELDARIX_BATTERY_OPTIMIZED", false);

        /// <summary>
        /// The level, flags and tag are ignored, and each call gives a new lock.
        /// </summary>
        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag) => new WakeLock();

        // Nothing sleeps here: holding the CPU awake does nothing.
        public class WakeLock
        {
            public void Acquire() { }
            public void Release() { }
        }
    }

    public enum BuildVersionCodes { N = 24, O = 26, Q = 29 }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt =>
                (BuildVersionCodes)(int.TryParse(DeviceSettings.Text("PELDARIX_SDK_INT", null), out int sdk) ? sdk : 29);
        }
    }

    public static class Process
    {
        public static int MyPid() => Environment.ProcessId;

        public static void KillProcess(int pid)
        {
            if (pid == MyPid()) Environment.Exit(0);
            else System.Diagnostics.Process.GetProcessById(pid).Kill();
        }
    }
}

namespace Android.Telephony
{
    public enum CallState { Idle = 0, Ringing = 1, Offhook = 2 }

    public class TelephonyManager
    {
        public CallState CallState =>
            Enum.TryParse(DeviceSettings.Text("PELDARIX_CALL_STATE", "Idle"), true, out CallState state) ? state : CallState.Idle;
    }
}

namespace Android.Media
{
    public enum AudioContentType { Sonification = 4 }
    public enum AudioUsageKind { Notification = 5 }

    public class AudioAttributes
    {
        public AudioContentType ContentType { get; private set; }
        public AudioUsageKind Usage { get; private set; }

        public class Builder
        {
            private readonly AudioAttributes attributes = new AudioAttributes();
            public Builder SetContentType(AudioContentType contentType) { attributes.ContentType = contentType; return this; }
            public Builder SetUsage(AudioUsageKind usage) { attributes.Usage = usage; return this; }
            public AudioAttributes Build() => attributes;
        }
    }
}
