/*
 * Holds one weekday schedule entry: which day it is, whether it is selected, and its start time,
 * each written through the base class SetValue.
 */
using System;
namespace PeldaRix.Driver
{
    public class StartSchedule : BaseVm
    {
        private DayOfWeek day;
        public DayOfWeek Day
        {
            get { return day; }
            set { SetValue(ref day, value); }
        }

        private bool isDaySelected;
        public bool IsDaySelected
        {
            get { return isDaySelected; }
            set { SetValue(ref isDaySelected, value); }
        }

        private TimeSpan startTime;
        public TimeSpan StartTime
        {
            get { return startTime; }
            set { SetValue(ref startTime, value); }
        }

    }
}
