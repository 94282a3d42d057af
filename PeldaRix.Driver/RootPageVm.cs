/*
 * View model for the driver's root page, which shows and toggles whether the driver is free or
 * occupied. The constructor queues a startup sequence on the main thread. If notification
 * permission is granted, it starts position tracking and refreshes the button. It then runs the
 * justificatory, schedule and location checks in that order, each waiting for its alert to be
 * dismissed before the next begins. Button text and image live in two fields that the helpers
 * always set as a pair from the stored driver status.
 */
namespace PeldaRix.Driver
{
    #region Using Directives

    using System;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    using Xamarin.Essentials;
    using PeldaRix.Services;

    #endregion

    public class RootPageVm : BaseVm
    {
        #region Fields

        private const string ACTIVITY_BTN_GREEN = "activity_btn_green.png";
        private const string ACTIVITY_BTN_GREEN_TEXT = "Vous êtes\nLIBRE";
        private const string ACTIVITY_BTN_RED = "activity_btn_red.png";
        private const string ACTIVITY_BTN_RED_TEXT = "Vous êtes\nOCCUPÉ";
        /// <summary>
        /// The button starts in the occupied (red) state until a status check switches it.
        /// </summary>
        private string activityText = ACTIVITY_BTN_RED_TEXT;
        private string activitySrc = ACTIVITY_BTN_RED;

        #endregion

        public RootPageVm()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Tracking and the first display refresh happen only with notification permission;
                // the three checks below run either way.
                if (await TkCtx.PlatformCommonService.CheckNotificationPermission())
                {
                    TkCtx.DriverPositionService.StartPositionTracking();
                    UpdateAvailabilityDisplay();
                }

                await CheckJustificatoryDate();
                await CheckSchedule();
                await CheckLocalisationStatus();
            });

            // Lets availability changes raised elsewhere redraw the button through the same
            // status-based refresh.
            TkEvents.UpdateAvailabilityDisplayEvent += UpdateAvailabilityDisplay;
        }

        #region Properties

        public string ActivityText
        {
            get => activityText;
            set => this.SetValue<string>(ref activityText, value);
        }

        public string ActivitySrc
        {
            get => activitySrc;
            set => this.SetValue<string>(ref activitySrc, value);
        }

        #endregion

        #region Commands

        /// <summary>
        /// A new Command is built on every read of this property. The GPS alert blocks the toggle
        /// only when connected and no location is returned, so offline the status can still flip.
        /// The stored status is toggled: "free" becomes "occupied", and any other value becomes
        /// "free".
        /// </summary>
        public Command ActivityCmd => new Command(async () =>
        {
            var location = await TkLocation.GetLocation();
            if (TkCtx.IsConnected() && location == null)
            {
                await TkPage.DisplayAlert("GPS inactif", "Pour pouvoir utiliser l'application, le GPS doit être activé.","Ok");
                return;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                if (DriverStatusDto.GetDbStatus().Status == "free")
                    DriverStatusDto.SetStatus("occupied");
                else
                    DriverStatusDto.SetStatus("free");
            });
        });

        #endregion

        #region Helpers

        private async Task CheckSchedule()
        {
            var startSchedules = TkCtx.Db.All<DriverStartScheduleDto>().ToList();
            // The en-US culture makes the day name English, such as "Monday", whatever the device
            // culture; only the first schedule with that name is used.
            var today = DateTime.Today.ToString("dddd", new CultureInfo("en-US"));
            var todaySchedule = startSchedules.Where(x => x.WeekDay == today).FirstOrDefault();

            // Alerts when today has no schedule or the current time is before its start. For
            // example, with a start of 8:30, at 8:15 the hours match and 15 < 30, so the alert
            // shows; at 9:00 it does not. No end time is checked.
            if (todaySchedule == null || DateTime.Now.Hour < todaySchedule.StartHour
                || DateTime.Now.Hour == todaySchedule.StartHour && DateTime.Now.Minute < todaySchedule.StartMinute)
            {
                await TkPage.DisplayAlert("Important", "Activité en dehors des heures indiquées dans SOLVAVAN Pro. " +
                    "Merci de modifier les horaires de travail renseignés pour être sûr d'être visible. " +
                    "RDV sur \"Mon Compte\", \"Jours & Heures d'activités\" et enregistrez les modifications", "Ok");
                await TkPage.Navigation.PushAsync(new AccountPage());
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var dbDriverStatus = DriverStatusDto.GetDbStatus();
                    // Switches to free only when the driver is not already free and not on a ride,
                    // updating the button before saving the status.
                    if (dbDriverStatus.Status != "free" && !dbDriverStatus.OnRide)
                    {
                        ActivityText = ACTIVITY_BTN_GREEN_TEXT;
                        ActivitySrc = ACTIVITY_BTN_GREEN;
                        DriverStatusDto.SetStatus("free");
                    }
                });
            }
        }

        private async Task CheckJustificatoryDate()
        {
            // First() throws if no credentials record is stored.
            var credentials = TkCtx.Db.All<UserCredentialsDto>().First();
            // The difference is negative once the date is past, and Days truncates, so seven days
            // and three hours gives -7 and prompts. Answering "Non" leaves the date unchanged, so
            // the prompt returns on the next startup.
            if ((credentials.LastValidateJustificatoryDate - DateTimeOffset.Now).Days <= -7)
            {
                if (await TkPage.DisplayAlert("Important", "Je déclare être en règles de toutes mes obligations légales et réglementaires pour l'exercice de ma profession de chauffeur de taxi (permis valable, assurances a jour, ...)", "Oui", "Non"))
                {
                    TkCtx.Db.Write(() =>
                    {
                        credentials.LastValidateJustificatoryDate = DateTimeOffset.Now;
                    });
                }
            }
        }

        private async Task CheckLocalisationStatus()
        {
            if (!TkCtx.DriverPositionService.CheckPositionStatus())
            {
                await TkPage.DisplayAlert("Position", "Le réglage de la position doit être sur \"Toujours\" pour le bon fonctionnement de SOLVAVAN", "OK");
                // Opens the app's settings page after the alert is dismissed.
                await Launcher.OpenAsync(new Uri("app-settings:"));
            }
        }

        private void UpdateAvailabilityDisplay()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var dbDriverStatus = DriverStatusDto.GetDbStatus();
                // Any status other than "free" counts as occupied and starts an occupied period
                // with 15, while "free" stops it.
                if (dbDriverStatus.Status != "free")
                {
                    ActivityText = ACTIVITY_BTN_RED_TEXT;
                    ActivitySrc = ACTIVITY_BTN_RED;
                    TkCtx.DriverService.StartOccupiedPeriod(15);
                }
                else if (dbDriverStatus.Status == "free")
                {
                    ActivityText = ACTIVITY_BTN_GREEN_TEXT;
                    ActivitySrc = ACTIVITY_BTN_GREEN;
                    TkCtx.DriverService.StopOccupiedPeriod();
                }
            });
        }

        #endregion
    }
}
