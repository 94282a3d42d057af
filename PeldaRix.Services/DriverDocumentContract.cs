/*
 * Plain document upload record: type, MIME type, file name and raw bytes, the same shape as
 * AvatarContract.
 */
namespace PeldaRix.Services
{
    public class DriverDocumentContract
    {
        public string Type { get; set; }
        public string MimeType { get; set; }
        public string Filename { get; set; }
        public byte[] Content { get; set; }
    }
}
