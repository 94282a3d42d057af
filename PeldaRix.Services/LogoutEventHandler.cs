/*
 * Delegate types for app-wide UI events. They cover logout, switching to the dashboard, to loading
 * or to a given main page, and allowing back navigation. They also cover refreshing the
 * availability display, and driver popups for a new, timed-out, canceled or incoming hail.
 */
namespace PeldaRix.Services
{
    public delegate void LogoutEventHandler();
    public delegate void SetDashboardPageEventHandler();
    public delegate void SetLoadingPageEventHandler();
    public delegate void SetMainPageEventHandler(Xamarin.Forms.Page page);
    public delegate void AllowGoBackEventHandler(bool authorize);
    public delegate void UpdateAvailabilityDisplayEventHandler();
    public delegate void PopDriverHailEventHandler(string hailId);
    public delegate void PopDriverHailTimeoutEventHandler();
    public delegate void PopDriverHailCanceledEventHandler();
    public delegate void PopDriverIncomingEventHandler(string hailId);
}
