/*
 * Holds a route's points as one encoded string; nothing in this class decodes it.
 */
namespace PeldaRix.Services
{
    public class GoogleDirectionsDto
    {
        public string EncryptedPoints { get; set; }
    }
}
