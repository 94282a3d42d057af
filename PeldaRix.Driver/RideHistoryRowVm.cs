using System;

namespace PeldaRix.Driver
{
    /// <summary>
    /// One line of the ride history list, filled by RideHistoryPageVm before it is shown.
    /// </summary>
    public class RideHistoryRowVm : BaseVm
    {
        public string PayMethodText { get; set; }
        public DateTimeOffset? TravellerStartStatement { get; set; }
        public DateTimeOffset? TravellerEndStatement { get; set; }
        public string TakeOffAddress { get; set; }
        public string TargetAddress { get; set; }
    }
}
