/*
 * One weekly start time: the day as a string, and the hour and minute as integers.
 */
namespace PeldaRix.Services
{
    public class DriverStartScheduleContract
    {
        public string WeekDay { get; set; }
        public int StartHour { get; set; }
        public int StartMinute { get; set; }
    }
}
