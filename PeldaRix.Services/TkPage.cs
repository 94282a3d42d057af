/*
 * Wraps the application's current main page to expose navigation, alerts and master-detail control
 * from anywhere. Every member reads Application.Current.MainPage afresh, so results follow
 * whichever root page is set at that moment. The master-detail helpers require the root to be
 * exactly a MasterDetailPage. Most of them throw otherwise, while OpenCloseMenu does nothing and
 * GetMasterPage returns null.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PeldaRix.Services
{
    public static class TkPage
    {
        private static Page Instance
        {
            get
            {
                return Application.Current.MainPage;
            }
        }

        public static bool IsNavigable
        {
            get
            {
                // Uses an exact type comparison, so a class derived from NavigationPage is
                // reported as not navigable.
                return Instance.GetType() == typeof(NavigationPage);
            }
        }

        /// <summary>
        /// Returns the root's own navigation for a NavigationPage, the detail page's navigation for
        /// a MasterDetailPage, and throws for any other root. Pushes from a master-detail layout
        /// therefore land in the detail pane.
        /// </summary>
        public static INavigation Navigation
        {
            get
            {
                if (!IsNavigable)
                {
                    if (Instance.GetType() == typeof(MasterDetailPage))
                    {
                        return ((MasterDetailPage)Instance).Detail.Navigation;
                    }
                    else
                    {
                        throw new Exception("Page is not navigable");
                    }
                }
                else
                {
                    return Instance.Navigation;
                }
            }
        }

        public static Rectangle Bounds
        {
            get
            {
                return Instance.Bounds;
            }
        }

        /// <summary>
        /// ApiService calls this overload on the main thread to warn the user before raising
        /// logout.
        /// </summary>
        public static Task DisplayAlert(string title, string message, string cancel)
        {
            return Instance.DisplayAlert(title, message, cancel);
        }

        public static Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            return Instance.DisplayAlert(title, message, accept, cancel);
        }

        public static void OpenCloseMenu()
        {
            Page ActualPage = Xamarin.Forms.Application.Current.MainPage;

            if (ActualPage.GetType() != typeof(MasterDetailPage))
            {
                return;
            }

            MasterDetailPage masterDetail = ActualPage as MasterDetailPage;
            // Toggles the flyout, so an open flyout closes and a closed one opens.
            if (masterDetail.IsPresented)
            {
                masterDetail.IsPresented = false;
            }
            else
            {
                masterDetail.IsPresented = true;
            }
        }
                
        

        /// <summary>
        /// Allow to set detail view of type MasterDetailPage
        /// </summary>
        /// <param name="page">Page to navigate to</param>
        /// <param name="isNavigable">True => make it navigable, false => display page simply set as detail view</param>
        /// <param name="enableMaster">True => master page can be swiped open, false => master page cannot be swiped open</param>
        /// <exception cref="Exception">Thrown when main page is not of type MasterDetailPage</exception>
        public static void SetDetailPage(Page page, bool isNavigable = false, bool enableMaster = false)
        {
            Page ActualPage = Xamarin.Forms.Application.Current.MainPage;

            if (ActualPage.GetType() != typeof(MasterDetailPage))
            {
                throw new Exception("Type is not of MasterDetailPage");
            }

            // Wrapping the page in a NavigationPage gives the detail its own stack, which the
            // Navigation property then returns. The gesture flag is set after the detail is
            // replaced, so the default of false locks the flyout on every call that does not pass
            // true.
            if (isNavigable)
            {
                ((MasterDetailPage)ActualPage).Detail = new NavigationPage(page);
            }
            else
            {
                ((MasterDetailPage)ActualPage).Detail = page;
            }

            ((MasterDetailPage)ActualPage).IsGestureEnabled = enableMaster;
        }
        
        /// <summary>
        /// Replaces only the flyout page. The detail page and the gesture setting stay as they
        /// were.
        /// </summary>
        public static void SetMasterPage(Page page)
        {
            Page ActualPage = Xamarin.Forms.Application.Current.MainPage;

            if (ActualPage.GetType() != typeof(MasterDetailPage))
            {
                throw new Exception("Type is not of MasterDetailPage");
            }

            ((MasterDetailPage)ActualPage).Master = page;
        }
        
        /// <summary>
        /// Sets the master before the detail, using the same wrapping and gesture rules as
        /// SetDetailPage.
        /// </summary>
        public static void SetMasterAndDetailPage(Page masterPage, Page detailPage, bool isNavigable = false, bool enableMaster = false)
        {
            Page ActualPage = Xamarin.Forms.Application.Current.MainPage;

            if (ActualPage.GetType() != typeof(MasterDetailPage))
            {
                throw new Exception("Type is not of MasterDetailPage");
            }

            ((MasterDetailPage)ActualPage).Master = masterPage;
            if (isNavigable)
            {
                ((MasterDetailPage)ActualPage).Detail = new NavigationPage(detailPage);
            }
            else
            {
                ((MasterDetailPage)ActualPage).Detail = detailPage;
            }

            ((MasterDetailPage)ActualPage).IsGestureEnabled = enableMaster;
        }

        /// <summary>
        /// Returns null when the root is not a MasterDetailPage or when its master is not a T, so
        /// callers check for null instead of catching an exception.
        /// </summary>
        public static T GetMasterPage<T>() where T : Page
        {
            Page actualPage = Application.Current.MainPage;
            Type type = actualPage.GetType();
            if (type != typeof(MasterDetailPage))
            {
                return null;
            }
            MasterDetailPage masterDetail = (MasterDetailPage)actualPage;
            return masterDetail.Master as T;
        }

        /// <summary>
        /// Unlike OpenCloseMenu, this throws when the root is not a MasterDetailPage.
        /// </summary>
        public static void EnableMasterPage(bool enable = true)
        {
            Page ActualPage = Xamarin.Forms.Application.Current.MainPage;

            if (ActualPage.GetType() != typeof(MasterDetailPage))
            {
                throw new Exception("Type is not of MasterDetailPage");
            }

            ((MasterDetailPage)ActualPage).IsGestureEnabled = enable;
        }
    }
}
