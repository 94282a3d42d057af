/*
 * Plain avatar record that AvatarDto.ToApiContract fills with file metadata and raw bytes.
 */
namespace PeldaRix.Services
{
    public class AvatarContract
    {
        public string Type { get; set; }
        public string MimeType { get; set; }
        public string Filename { get; set; }
        public byte[] Content { get; set; }
    }
}
