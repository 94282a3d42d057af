/*
 * Relays app-wide notifications through static events: logout, allowing back navigation, showing a
 * loading page, popping a driver hail, and refreshing the availability display. Each static method
 * raises its event only when a handler is attached, so raising one with no subscriber does
 * nothing.
 */
namespace PeldaRix.Services
{
    public class TkEvents
    {
        /// <summary>
        /// The custom add accessor stores a handler only while none is attached, so at most one
        /// logout handler exists. A second subscriber is silently dropped until the first one is
        /// removed.
        /// </summary>
        private static event LogoutEventHandler _logoutEvent;
        public static event LogoutEventHandler LogoutEvent
        {
            add
            {
                if (_logoutEvent == null)
                    _logoutEvent += value;
            }
            remove
            {
                _logoutEvent -= value;
            }
        }
        public static void Logout() { if (_logoutEvent != null) { _logoutEvent(); } }

        /// <summary>
        /// Follows the same single-handler rule as the logout event; so does the loading-page event
        /// below.
        /// </summary>
        private static event AllowGoBackEventHandler _allowGoBackEvent;
        public static event AllowGoBackEventHandler AllowGoBackEvent
        {
            add
            {
                if (_allowGoBackEvent == null)
                    _allowGoBackEvent += value;
            }
            remove
            {
                _allowGoBackEvent -= value;
            }
        }
        public static void AllowGoBack(bool authorize) { if (_allowGoBackEvent != null) { _allowGoBackEvent(authorize); } }

        private static event SetLoadingPageEventHandler _setLoadingPageEvent;
        public static event SetLoadingPageEventHandler SetLoadingPageEvent
        {
            add
            {
                if (_setLoadingPageEvent == null)
                    _setLoadingPageEvent += value;
            }
            remove
            {
                _setLoadingPageEvent -= value;
            }
        }
        public static void SetLoadingPage() { if (_setLoadingPageEvent != null) { _setLoadingPageEvent(); } }

        /// <summary>
        /// A plain event with default accessors, so any number of handlers may subscribe, unlike
        /// the three events above.
        /// </summary>
        public static event PopDriverHailEventHandler PopDriverHailEvent;

        public static void PopDriverHail(string hailId)
        {
            if (PopDriverHailEvent != null)
                PopDriverHailEvent(hailId);
        }

        public static event UpdateAvailabilityDisplayEventHandler UpdateAvailabilityDisplayEvent;

        public static void UpdateAvailabilityDisplay()
        {
            UpdateAvailabilityDisplayEvent?.Invoke();
        }
    }
}
