// Stand-in for Microsoft.AppCenter (Analytics, Crashes), not served here: events and errors are written to stderr.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    /// <summary>
    /// Nothing reaches App Center here: the app secret is ignored, and Start, events and errors are
    /// only written to standard error.
    /// </summary>
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
            Console.Error.WriteLine("AppCenter started: " + string.Join(", ", services.Select(s => s.Name)));
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            Console.Error.WriteLine("AppCenter event: " + name + (properties == null ? "" : " " + string.Join("; ", properties.Select(p => p.Key + "=" + p.Value))));
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            Console.Error.WriteLine("AppCenter error: " + exception + (properties == null ? "" : " " + string.Join("; ", properties.Select(p => p.Key + "=" + p.Value))));
        }
    }
}
