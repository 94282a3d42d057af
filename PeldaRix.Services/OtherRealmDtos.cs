using Realms;

namespace PeldaRix.Services
{
    /// <summary>
    /// A traveller's saved card, keyed by its alias reference.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ComNPayCardAliasDto : RealmObject
    {
        [PrimaryKey]
        public string Reference { get; set; }
        public bool PreferredReference { get; set; }
    }

    /// <summary>
    /// A remembered answer to a prompt (e.g. "Plus tard"), keyed by the prompt's code.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class SettingsDto : RealmObject
    {
        [PrimaryKey]
        public string Code { get; set; }
        public bool DontRemind { get; set; }
    }

    [Preserve(AllMembers = true)]
    public class TravellerStatusDto : RealmObject
    {
    }

    [Preserve(AllMembers = true)]
    public class TaxiVehicleDto : RealmObject
    {
    }
}
