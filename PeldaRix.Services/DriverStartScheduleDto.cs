/*
 * Stores one weekday's start hour and minute in Realm, keyed by WeekDay so each day string has at
 * most one entry, and maps it unchanged to a DriverStartScheduleContract.
 */
using System.Runtime.Serialization;

using Realms;

namespace PeldaRix.Services
{
    [DataContract]
    public class DriverStartScheduleDto : RealmObject, ISavableDto
    {
        [DataMember]
        [PrimaryKey]
        [Required]
        public string WeekDay { get; set; }

        [DataMember]
        public int StartHour { get; set; }

        [DataMember]
        public int StartMinute { get; set; }

        public object ToApiContract() => 
            new DriverStartScheduleContract
            {
                WeekDay = WeekDay,
                StartHour = StartHour,
                StartMinute = StartMinute
            };
    }
}
