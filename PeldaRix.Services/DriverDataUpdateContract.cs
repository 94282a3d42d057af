/*
 * Groups four parts of a driver update, each declared as object so it can hold any contract
 * instance or null.
 */
namespace PeldaRix.Services
{
    public class DriverDataUpdateContract
    {
        public object Basics { get; set; }
        public object Paperwork { get; set; }
        public object Vehicle { get; set; }
        public object StartSchedule { get; set; }
    }
}
