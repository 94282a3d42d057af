/*
 * Keeps, per app version as the Realm key, upgrade, logout and purge flags, with DidLogout and
 * DidPurge paired against the logout and purge ones.
 */
using Realms;

namespace PeldaRix.Services
{
    public class VersionsMgmtDto : RealmObject
    {
        [PrimaryKey]
        [Required]
        public string AppVersion { get; set; }

        public bool RecommendUpgrade { get; set; }

        public bool ForceUpgrade { get; set; }

        public bool ForceLogout { get; set; }

        public bool DidLogout { get; set; }

        public bool PurgeData { get; set; }

        public bool DidPurge { get; set; }
    }
}
