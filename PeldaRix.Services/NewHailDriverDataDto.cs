using System;
using Realms;

namespace PeldaRix.Services
{
    /// <summary>
    /// Realm record of a hail handed to this driver, kept to count down the time left to answer.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class NewHailDriverDataDto : RealmObject
    {
        [PrimaryKey]
        public string HailId { get; set; }
        public DateTimeOffset DateReceived { get; set; }
        public string CrowflyDistance { get; set; }
        public string Provider { get; set; }

        /// <summary>
        /// Seconds since the server registered the hail.
        /// </summary>
        [Ignored]
        public int SecondsToRetrieveResponse => (int)(DateTimeOffset.Now - DateReceived).TotalSeconds;
    }
}
