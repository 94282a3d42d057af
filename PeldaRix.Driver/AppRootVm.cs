/*
 * Drives the driver app's navigation. At construction it shows a loading page, queues the start-up
 * sequence on the main thread and subscribes to logout, loading-page, hail and connectivity
 * events. Start-up prepares local folders and settings, then sends a registered driver to the menu
 * and RootPage and anyone else to the phone login page. Availability is kept in the stored
 * DriverStatusDto: connectivity changes switch it between free and occupied, and ManageRideTunnel
 * reads its hail or ride step to put the matching screen on top of the navigation stack.
 */
using System;
using System.Linq;
using PeldaRix.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PeldaRix.Driver
{
    public class AppRootVm : BaseVm
    {
        private AppRoot _appRoot;

        public AppRootVm(AppRoot appRoot)
        {
            _appRoot = appRoot;

            // A page must exist before the posted start-up runs, so a loading page fills the
            // detail until start-up replaces it.
            _appRoot.MainPage = new MasterDetailPage
            {
                Master = new Page() { Title = "Menu" },
                Detail = new LoadingPage(),
            };

            ApplicationStartingProcess();

            // None of these handlers is removed in this class.
            TkEvents.LogoutEvent += OnLogout;
            TkEvents.SetLoadingPageEvent += OnSetLoadingPage;
            TkEvents.PopDriverHailEvent += OnPopDriverHail;
            Connectivity.ConnectivityChanged += OnConnectivityChanged;
        }

        private async void OnLogout()
        {
            // Logout finishes before the login page replaces the menu, which becomes an empty
            // placeholder page.
            await TkCtx.CommonService.Logout();
            TkPage.SetMasterAndDetailPage(
                new Page() { Title = "Menu" },
                new LoginPage01Phone(),
                isNavigable: true);
        }

        private void OnSetLoadingPage()
        {
            TkPage.SetDetailPage(new LoadingPage(),
                isNavigable: false);
        }

        private async void OnPopDriverHail(string hailId)
        {
            // Pushes on top of whatever is shown, without popping to root as ManageRideTunnel
            // does.
            await TkPage.Navigation.PushAsync(new Hail01Received(hailId));
        }

        private async void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // During a ride, network changes leave the availability status untouched.
            var status = DriverStatusDto.GetDbStatus();
            if (status.OnRide)
            {
                return;
            }

            // Only the free/occupied pair is switched. Losing internet while free gives occupied
            // plus an alert, and regaining internet while occupied gives free again. Any other
            // status is left as it is.
            if (e.NetworkAccess != NetworkAccess.Internet &&
                status.Status == "free")
            {
                //Been unavailable on net loss...
                DriverStatusDto.SetStatus("occupied");
                await TkPage.DisplayAlert("Perte de réseau",
                    "Vous êtes passé hors connexion, sans réseau, vous êtes indisponible.",
                    "OK");
            }
            else if (e.NetworkAccess == NetworkAccess.Internet &&
                status.Status == "occupied")
            {
                //Net came back
                DriverStatusDto.SetStatus("free");
            }
        }

        protected void ApplicationStartingProcess()
        {
            // Posted to the main thread because it shows dialogs and replaces pages.
            Device.BeginInvokeOnMainThread(async () =>
            {
                //****************
                // START UP PROC
                //****************
                TkAppPaths.InitAppFileFolders();
                // App updates are handled only when connected; settings are checked either way.
                if (TkCtx.IsConnected())
                {
                    await TkCtx.PlatformCommonService.ManageAppUpdates();
                }
                await TkCtx.PlatformCommonService.CheckSettings();

                var creds = TkCtx.Db.All<UserCredentialsDto>().FirstOrDefault();
                // A registered driver goes to the main pages; anyone else falls through to the
                // login page at the end.
                if (creds is not null && creds.RegisterCompleted == true)
                {
                    //MainPage
                    if (TkCtx.IsConnected())
                    {
                        // Push registration, driver parameters and rides are refreshed only while
                        // online; offline start-up goes on without them.
                        await TkCtx.PlatformCommonService.PushRegister();
                        await TkCtx.DriverService.GetParams();
                        await TkCtx.RideService.GetRides();
                    }
                    //LOCATION IS NECESSARY
                    if ((await TkLocation.GetLocation()) is null)
                    {
                        // Missing location only raises this alert; start-up still continues to the
                        // main pages.
                        await TkPage.DisplayAlert("GPS inactif",
                            "Pour pouvoir utiliser l'application, le GPS doit être activé.",
                            "Ok");
                    }

                    var detailPage = new RootPage();
                    // Half-second pause before the loading page is replaced by the menu and
                    // RootPage.
                    await System.Threading.Tasks.Task.Delay(500);
                    TkPage.SetMasterAndDetailPage(
                        new MenuPage() { Title = "Menu" },
                        detailPage,
                        isNavigable: true, enableMaster: true);

                    // Same handling as AppRoot.OnResume: the pending notification is handled only
                    // outside a ride; during a ride it is dropped and the ride screens are
                    // restored.
                    var status = DriverStatusDto.GetDbStatus();
                    if (status.OnRide is false &&
                        AppRoot.PendingNotification is not null)
                    {
                        await TkCtx.PushService.HandleReceivedPushCode(AppRoot.PendingNotification);
                        AppRoot.PendingNotification = null;
                        return;
                    }
                    else if (status.OnRide)
                    {
                        if (AppRoot.PendingNotification is not null)
                        {
                            AppRoot.PendingNotification = null;
                        }
                        ManageRideTunnel();
                        return;
                    }

                    return;
                }


                //LoginPage
                TkPage.SetDetailPage(new LoginPage01Phone(), isNavigable: true);
            });
        }

        public void ManageRideTunnel()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Snapshot taken before any await, so the top-page checks below see the stack as
                // it was on entry.
                var stackList = TkPage.Navigation.NavigationStack.ToList();
                // With an empty stack there is no top page to compare and nothing to pop to, so
                // nothing is restored.
                if (stackList.Count == 0)
                {
                    return;
                }

                //We do nothing if there is no pending hail
                var status = DriverStatusDto.GetDbStatus();
                if (string.IsNullOrEmpty(status.HailOrRideStep))
                {
                    return;
                }

                // The driver is marked occupied as soon as a step is stored, even when the
                // matching page is already on top and the method returns early.
                DriverStatusDto.SetStatus("occupied");
                // Enum.Parse is case-sensitive here and throws ArgumentException when the stored
                // text is not a HailAndRideSteps name.
                HailAndRideSteps step = 
                    (HailAndRideSteps)Enum.Parse(typeof(HailAndRideSteps), status.HailOrRideStep);
                // Every case follows one pattern. If the top page is already that step's page, it
                // returns so the page is not pushed twice. Otherwise it pops to root and pushes
                // the step's page with the active hail or ride id.
                switch (step)
                {
                    case HailAndRideSteps.HailReceived:
                        if (stackList.Last() is Hail01Received)
                        {
                            return;
                        }
                        await TkPage.Navigation.PopToRootAsync();
                        await TkPage.Navigation.PushAsync(new Hail01Received(status.ActiveHailId));
                        break;
                    case HailAndRideSteps.HailCustomerConfirm:
                        if (stackList.Last() is Hail02CustomerConfirm)
                        {
                            return;
                        }
                        await TkPage.Navigation.PopToRootAsync();
                        await TkPage.Navigation.PushAsync(new Hail02CustomerConfirm(status.ActiveHailId));
                        break;
                    case HailAndRideSteps.HailIncoming:
                        if (stackList.Last() is Hail03Incoming)
                        {
                            return;
                        }
                        await TkPage.Navigation.PopToRootAsync();
                        await TkPage.Navigation.PushAsync(new Hail03Incoming(status.ActiveHailId));
                        break;
                    case HailAndRideSteps.HailTravellerCanceled:
                    case HailAndRideSteps.HailTravellerTimeout:
                        //Last hail has been stopped, we send to last page if need be
                        var hail = TkCtx.Db.Find<HailDto>(status.ActiveHailId);
                        if (step == HailAndRideSteps.HailTravellerCanceled)
                        {
                            if (stackList.Last() is Hail03TravellerCanceled)
                            {
                                return;
                            }
                            await TkPage.Navigation.PopToRootAsync();
                            await TkPage.Navigation.PushAsync(new Hail03TravellerCanceled(hail.Provider != "LeTaxi"));
                        }
                        if (step == HailAndRideSteps.HailTravellerTimeout)
                        {
                            if (stackList.Last() is Hail03TravellerTimeout)
                            {
                                return;
                            }
                            await TkPage.Navigation.PopToRootAsync();
                            await TkPage.Navigation.PushAsync(new Hail03TravellerTimeout(hail.Provider != "LeTaxi"));
                        }
                        break;
                    case HailAndRideSteps.HailTravellerProblem:
                        if (stackList.Last() is Hail04TravellerProblem)
                        {
                            return;
                        }
                        await TkPage.Navigation.PopToRootAsync();
                        await TkPage.Navigation.PushAsync(new Hail04TravellerProblem(status.ActiveHailId));
                        break;
                    // Ride steps pass ActiveRideId rather than ActiveHailId.
                    case HailAndRideSteps.RideOngoing:
                        if (stackList.Last() is Ride01Ongoing)
                        {
                            return;
                        }
                        await TkPage.Navigation.PopToRootAsync();
                        await TkPage.Navigation.PushAsync(new Ride01Ongoing(status.ActiveRideId));
                        break;
                    case HailAndRideSteps.RideOutboarding:
                        if (stackList.Last() is Ride02Outboarding)
                        {
                            return;
                        }
                        await TkPage.Navigation.PopToRootAsync();
                        await TkPage.Navigation.PushAsync(new Ride02Outboarding(status.ActiveRideId));
                        break;
                    case HailAndRideSteps.RideNotation:
                        if (stackList.Last() is Ride03Notation)
                        {
                            return;
                        }
                        await TkPage.Navigation.PopToRootAsync();
                        await TkPage.Navigation.PushAsync(new Ride03Notation(status.ActiveRideId));
                        break;
                }
            });
        }

    }
}
