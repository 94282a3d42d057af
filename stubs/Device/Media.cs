// Stand-in for Plugin.Media, not served here: the phone's camera. TakePhotoAsync returns the image file named by the
// setting PELDARIX_CAMERA_IMAGE (as if just shot), and null, a cancelled photo, when none is set.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static Media Current { get; } = new Media();
    }

    public class Media
    {
        public Task<bool> Initialize() => Task.FromResult(true);

        public bool IsTakePhotoSupported => true;

        public bool IsCameraAvailable => true;

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            string image = Environment.GetEnvironmentVariable("PELDARIX_CAMERA_IMAGE");
            if (string.IsNullOrEmpty(image)) return Task.FromResult<MediaFile>(null);
            if (!File.Exists(image)) throw new FileNotFoundException("Camera image not found", image);
            Console.WriteLine($"CAMERA {options?.Directory}/{options?.Name} <- {image}");
            return Task.FromResult(new MediaFile(image));
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public int CompressionQuality { get; set; } = 100;
    }

    public class MediaFile
    {
        private readonly string _path;

        public MediaFile(string path) { _path = path; }

        public Stream GetStream() => File.OpenRead(_path);
    }
}
