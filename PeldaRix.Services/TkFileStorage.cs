/*
 * Reads, writes and deletes text or binary files. Most methods append an optional folder plus a
 * separator, then the file name, directly onto TkAppPaths.AppBasePath, so that base must already
 * end with a separator. UWP gets a backslash and other platforms a forward slash. The external
 * writers instead take a full directory, create it when missing and join the name to it. Readers
 * return null for a missing file, and the writers and delete wrap any failure in a new Exception
 * with the original as its inner exception.
 */
using System;
using System.IO;
using Xamarin.Forms;

namespace PeldaRix.Services
{
    public static class TkFileStorage
    {
        public static bool FileExists(string filename, string foldername = null)
        {
            var url = TkAppPaths.AppBasePath;
            // For example, a base B ending in a separator, folder "img" and name "a.png" give
            // Bimg/a.png, or Bimg\a.png on UWP. A null folder gives Ba.png.
            if (foldername != null) { if (Device.RuntimePlatform == "UWP") { url = url + foldername + "\\"; } else { url = url + foldername + "/"; } }
            url += filename;
            if (File.Exists(url)) { return true; }
            else { return false; }
        }

        public static string GetFile(string filename, string foldername = null)
        {
            var url = TkAppPaths.AppBasePath;
            if (foldername != null) { if (Device.RuntimePlatform == "UWP") { url = url + foldername + "\\"; } else { url = url + foldername + "/"; } }
            url += filename;

            // Returns null rather than throwing for a missing file. The reader detects the text
            // encoding from a byte order mark and otherwise assumes UTF-8.
            if (!File.Exists(url)) { return null; }
            using (FileStream fs = File.Open(url, FileMode.Open))
            {
                using (StreamReader sr = new StreamReader(fs))
                {
                    return sr.ReadToEnd();
                }
            }
        }

        public static byte[] GetFileBytes(string filename, string foldername = null)
        {
            var url = TkAppPaths.AppBasePath;
            if (foldername != null) { if (Device.RuntimePlatform == "UWP") { url = url + foldername + "\\"; } else { url = url + foldername + "/"; } }
            url += filename;

            if (!File.Exists(url)) { return null; }

            byte[] file = null;
            using (FileStream fs = File.OpenRead(url))
            {
                // Convert.ToInt32 throws OverflowException for files longer than int.MaxValue
                // bytes, so only files under about 2 GB can be loaded.
                int len = Convert.ToInt32(fs.Length);
                file = new byte[len];
                fs.Read(file, 0, len);
            }
            return file;
        }

        /// <summary>
        /// WriteAllText replaces any existing file. The folder is not created here, so a missing
        /// folder raises DirectoryNotFoundException, which is rethrown wrapped.
        /// </summary>
        public static void WriteFile(string filename, string value, string foldername = null)
        {
            try
            {
                var url = TkAppPaths.AppBasePath;
                if (foldername != null) { if (Device.RuntimePlatform == "UWP") { url = url + foldername + "\\"; } else { url = url + foldername + "/"; } }
                url += filename;
                
                // https://docs.microsoft.com/en-us/xamarin/xamarin-forms/data-cloud/data/files#androidfile_permissions
                File.WriteAllText(url, value);
            }
            catch (Exception ex)
            {
                throw new Exception("An error occured while saving file.", ex);
            }
        }

        public static void WriteFile(string filename, byte[] value, string foldername = null)
        {
            try
            {
                var url = TkAppPaths.AppBasePath;
                if (foldername != null) { if (Device.RuntimePlatform == "UWP") { url = url + foldername + "\\"; } else { url = url + foldername + "/"; } }
                url += filename;

                File.WriteAllBytes(url, value);
            }
            catch (Exception ex)
            {
                throw new Exception("An error occured while saving file.", ex);
            }
        }

        public static void WriteFileExternally(string filename, string value, string filePath)
        {
            try
            {
                // Creating the directory first leaves the write below to fail only for causes such
                // as permissions or an invalid path.
                if (!Directory.Exists(filePath))
                    Directory.CreateDirectory(filePath);

                if (Device.RuntimePlatform == "UWP") { filePath = filePath + "\\" + filename; } else { filePath = filePath + "/" + filename; }

                File.WriteAllText(filePath, value);
            }
            catch (Exception ex)
            {
                throw new Exception("An error occured while saving file.", ex);
            }
        }

        public static void WriteFileExternally(string filename, byte[] value, string filePath)
        {
            try
            {
                if (!Directory.Exists(filePath))
                    Directory.CreateDirectory(filePath);

                if (Device.RuntimePlatform == "UWP") { filePath = filePath + "\\" + filename; } else { filePath = filePath + "/" + filename; }
                
                File.WriteAllBytes(filePath, value);
            }
            catch (Exception ex)
            {
                throw new Exception("An error occured while saving file.", ex);
            }
        }

        public static void DeleteFile(string filename, string foldername = null)
        {
            try
            {
                var url = TkAppPaths.AppBasePath;
                if (foldername != null) { if (Device.RuntimePlatform == "UWP") { url = url + foldername + "\\"; } else { url = url + foldername + "/"; } }
                url += filename;

                // File.Delete does not throw when the file is absent, so deleting a missing file
                // succeeds. A missing folder still fails and is rethrown wrapped.
                File.Delete(url);
            }
            catch (Exception ex)
            {
                throw new Exception("An error occured while saving file.", ex);
            }
        }
    }
}
