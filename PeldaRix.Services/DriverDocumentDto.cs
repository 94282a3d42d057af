/*
 * Stores a driver document in Realm, where only its type and upload flag persist; MIME type,
 * filename and content live in memory only and go into the API contract.
 */
using System;

using Realms;

namespace PeldaRix.Services
{
    public class DriverDocumentDto : RealmObject, ISavableDto
    {
        /// <summary>
        /// Type is the primary key, so Realm holds at most one record per document type.
        /// </summary>
        [PrimaryKey]
        [Required]
        public string Type { get; set; }

        public bool IsUploaded { get; set; }

        [Ignored]
        public string MimeType { get; set; }
        [Ignored]
        public string Filename { get; set; }

        [Ignored]
        public byte[] Content { get; set; }

        public object ToApiContract() =>
            new DriverDocumentContract
            {
                Type = this.Type,
                MimeType = MimeType,
                Filename = Filename,
                Content = Content
            };
    }
}
