/*
 * Plain record of a user's account type, token, name and contact details, plus registration and
 * document state and a count of past hails.
 */
using System;

namespace PeldaRix.Services
{
    public class UserCredentialsContract
    {
        public string AccountType { get; set; }

        public string AuthToken { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Phone { get; set; }

        public string Email { get; set; }

        public bool RegisterCompleted { get; set; }
        /// <summary>
        /// Not nullable, so an unset value is default(DateTimeOffset) rather than null.
        /// </summary>
        public DateTimeOffset LastValidateJustificatoryDate { get; set; }
        public bool PaymentDocumentsUploaded { get; set; }
        public int TotalHailHistory { get; set; }
    }
}
