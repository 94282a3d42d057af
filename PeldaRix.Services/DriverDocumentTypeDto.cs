/*
 * Realm record describing a document type, keyed by Code, with a flag for whether it is mandatory.
 */
using Realms;

namespace PeldaRix.Services
{
    public class DriverDocumentTypeDto : RealmObject
    {
        [PrimaryKey]
        [Required]
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsMandatory { get; set; }
    }
}
