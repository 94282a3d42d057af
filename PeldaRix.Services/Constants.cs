using System;

namespace PeldaRix.Services
{
    /// <summary>
    /// Where the PeldaRix API is reached: the setting PELDARIX_API_URL, default http://127.0.0.1:5080/.
    /// </summary>
    public static class Constants
    {
        public static string ApiBaseUrl
        {
            get
            {
                string url = Environment.GetEnvironmentVariable("PELDARIX_API_URL");
                url = string.IsNullOrEmpty(url) ? "http://127.0.0.1:5080/" : url;
                return url.EndsWith("/") ? url : url + "/";
            }
        }

        public static string ApiHostUrl => new Uri(ApiBaseUrl).Authority;
    }
}
