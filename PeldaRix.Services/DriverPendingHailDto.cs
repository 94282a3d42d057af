/*
 * Describes a pending hail with its identifier, crowfly distance as text, registration time and
 * provider.
 */
using System;

namespace PeldaRix.Services
{
    public class DriverPendingHailDto
    {
        public string HailId { get; set; }
        public string CrowflyDistance { get; set; }
        public DateTimeOffset RegisteredDate { get; set; }
        public string Provider { get; set; }
    }
}
