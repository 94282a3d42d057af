using Realms;

namespace PeldaRix.Services
{
    /// <summary>
    /// Reply of account/register/phone, kept until the phone is validated; one row.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class RegistrationDataDto : RealmObject
    {
        public string UserInitialToken { get; set; }
        public bool IsExistingUser { get; set; }
    }
}
