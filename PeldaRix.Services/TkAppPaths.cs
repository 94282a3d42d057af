using System;
using System.IO;

namespace PeldaRix.Services
{
    /// <summary>
    /// The app's data folder: the setting PELDARIX_DATA, default PeldaRix under the user's local application data.
    /// AppBasePath ends with a separator, as TkFileStorage appends names to it.
    /// </summary>
    public static class TkAppPaths
    {
        public static string AppBasePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PELDARIX_DATA");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PeldaRix");
                return Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            }
        }

        public static string RealmDbPath => AppBasePath + "peldarix.realm";

        public static void InitAppFileFolders()
        {
            Directory.CreateDirectory(AppBasePath);
        }
    }
}
