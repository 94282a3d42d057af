/*
 * Keeps avatar metadata in Realm and copies it, bytes included, into an AvatarContract.
 */
using Realms;

namespace PeldaRix.Services
{
    [Preserve(AllMembers = true)]
    public class AvatarDto : RealmObject, ISavableDto
    {
        /// <summary>
        /// Primary key, so at most one stored avatar exists per Type; Required rejects null.
        /// </summary>
        [PrimaryKey]
        [Required]
        public string Type { get; set; }

        public string MimeType { get; set; }

        public string Filename { get; set; }

        /// <summary>
        /// Ignored, so the bytes are not written to Realm and exist only on this C# object.
        /// </summary>
        [Ignored]
        public byte[] Content { get; set; }

        public object ToApiContract()
        {
            return new AvatarContract
            {
                Type = Type,
                MimeType = MimeType,
                Filename = Filename,
                Content = Content,
            };
        }

        [Preserve]
        public AvatarDto()
        {
        }
    }
}
