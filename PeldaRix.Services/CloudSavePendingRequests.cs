/*
 * Realm record keyed by DtoType, so there is at most one per type name, holding the last request
 * time and a request count.
 */
using System;
using Realms;

namespace PeldaRix.Services
{
    [Preserve(AllMembers = true)]
    public class CloudSavePendingRequests : RealmObject
    {
        [PrimaryKey]
        [Required]
        public string DtoType { get; set; }

        public DateTimeOffset LastRequest { get; set; }

        public int RequestsCount { get; set; }

        [Preserve]
        public CloudSavePendingRequests()
        {
        }
    }
}
