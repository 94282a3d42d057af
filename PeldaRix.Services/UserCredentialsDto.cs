/*
 * Keeps the signed-in account in Realm, including its auth token and onboarding flags, and copies
 * each field unchanged into a UserCredentialsContract for the server. Without a primary key, Realm
 * cannot replace a row by its key, so whether only one row is kept depends on how callers write
 * it.
 */
using System;
using Realms;

namespace PeldaRix.Services
{
    /// <summary>
    /// Realm record of the signed-in account; one row, no key.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class UserCredentialsDto : RealmObject, ISavableDto
    {
        public string AccountType { get; set; }
        public string AuthToken { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public bool RegisterCompleted { get; set; }
        /// <summary>
        /// This date is not nullable, so a date that was never set reads as the default
        /// DateTimeOffset, the year 1, and not as null.
        /// </summary>
        public DateTimeOffset LastValidateJustificatoryDate { get; set; }
        public bool PaymentDocumentsUploaded { get; set; }
        public int TotalHailHistory { get; set; }

        public object ToApiContract() =>
            new UserCredentialsContract
            {
                AccountType = AccountType,
                AuthToken = AuthToken,
                FirstName = FirstName,
                LastName = LastName,
                Phone = Phone,
                Email = Email,
                RegisterCompleted = RegisterCompleted,
                LastValidateJustificatoryDate = LastValidateJustificatoryDate,
                PaymentDocumentsUploaded = PaymentDocumentsUploaded,
                TotalHailHistory = TotalHailHistory
            };
    }
}
