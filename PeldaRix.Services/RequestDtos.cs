using System;

namespace PeldaRix.Services
{
    /// <summary>
    /// Body of account/register/phone.
    /// </summary>
    public class RegisterPhoneDto
    {
        public string SystemType { get; set; }
        public string Platform { get; set; }
        public string PhoneNumber { get; set; }
        public string DeviceUniqueId { get; set; }
        public string DiallingCode { get; set; }
    }

    /// <summary>
    /// Names and e-mail, posted by the basics step and read back by the traveller's account data.
    /// </summary>
    public class UserRegisterBasicsDto
    {
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string Email { get; set; }
    }

    /// <summary>
    /// A driver's or traveller's answer to a hail: AcceptedTaxi or DeclinedTaxi.
    /// </summary>
    public class HailResponseDto
    {
        public string HailId { get; set; }
        public string HailResponseCode { get; set; }
    }

    /// <summary>
    /// What the driver's ride screens poll while the customer is on board.
    /// </summary>
    public class RideOnboardData
    {
        public bool IsCanceled { get; set; }
        public bool PaymentIsValidated { get; set; }
        public double? Amount { get; set; }
        public double? Tip { get; set; }
    }

    /// <summary>
    /// A push's data: the command to run (a:ForceLogout, a:ForcePurge, a:UploadDatabase, a:ResetStatus) and its hail.
    /// </summary>
    public class ReceivedPushNotificationDto
    {
        public string ExecCode { get; set; }
        public string HailId { get; set; }
    }

    /// <summary>
    /// Body of drivers/iban: the holder, the IBAN and the three documents' photos.
    /// </summary>
    public class ComNPayDocsUploadDto
    {
        public string HolderName { get; set; }
        public string Iban { get; set; }
        public string IbanDocumentMimeType { get; set; }
        public string IbanDocumentBase64 { get; set; }
        public string IdentityDocumentMimeType { get; set; }
        public string IdentityDocumentBase64 { get; set; }
        public string IdentityBackDocumentMimeType { get; set; }
        public string IdentityBackDocumentBase64 { get; set; }
    }

    /// <summary>
    /// Body of travellers/cardalias.
    /// </summary>
    public class UserCardDto
    {
    }

    /// <summary>
    /// Body of estimation/approach: the pickup, and the taxi chosen (none: the nearest free one).
    /// </summary>
    public class ApproachEstimationDto
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string TaxiId { get; set; }
    }
}
