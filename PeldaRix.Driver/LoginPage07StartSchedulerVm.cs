/*
 * Lets a driver pick working days and a start time for each, then saves the choice and finishes
 * registration. The constructor fills the seven day sections from DriverStartScheduleDto records
 * already in the local Realm database. Each day has a selected flag, a start time and an enabled
 * flag, and the selected flag's setter keeps the enabled flag equal to it. NextBtnCmd runs
 * Process, which turns the selected days into DTOs and requires at least three of them. Process
 * then replaces the stored schedule, registers it with the driver service and marks the stored
 * credentials as registered. Finally it loads parameters and rides, starts position tracking and
 * sets the menu and root pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using PeldaRix.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PeldaRix.Driver
{
    public class LoginPage07StartSchedulerVm : BaseVm
    {
        /// <summary>
        /// Queries the stored schedules twice: once to decide whether to clear the weekday defaults
        /// and once to apply each record. Saturday and Sunday need no clearing because they already
        /// start unselected.
        /// </summary>
        public LoginPage07StartSchedulerVm()
        {
            // Rebuilds the selection from schedules stored earlier, so returning to this step
            // shows them again. A stored schedule replaces the defaults (Monday to Friday on).
            if (TkCtx.Db.All<DriverStartScheduleDto>().Any())
                MondaySelected = TuesdaySelected = WednesdaySelected = ThursdaySelected = FridaySelected = false;
            // Only days found in the store are turned back on. A record whose WeekDay matches none
            // of the seven English names falls to default and is ignored, and if two records share
            // a day the later one's time wins. Example: WeekDay "Tuesday", StartHour 7,
            // StartMinute 30 gives TuesdaySelected true and TuesdayStartTime 07:30:00.
            foreach (DriverStartScheduleDto driverStartScheduleDto in TkCtx.Db.All<DriverStartScheduleDto>())
            {
                switch (driverStartScheduleDto.WeekDay)
                {
                    case "Monday":
                        MondaySelected = true;
                        MondayStartTime = new TimeSpan(driverStartScheduleDto.StartHour, driverStartScheduleDto.StartMinute, 0);
                        break;
                    case "Tuesday":
                        TuesdaySelected = true;
                        TuesdayStartTime = new TimeSpan(driverStartScheduleDto.StartHour, driverStartScheduleDto.StartMinute, 0);
                        break;
                    case "Wednesday":
                        WednesdaySelected = true;
                        WednesdayStartTime = new TimeSpan(driverStartScheduleDto.StartHour, driverStartScheduleDto.StartMinute, 0);
                        break;
                    case "Thursday":
                        ThursdaySelected = true;
                        ThursdayStartTime = new TimeSpan(driverStartScheduleDto.StartHour, driverStartScheduleDto.StartMinute, 0);
                        break;
                    case "Friday":
                        FridaySelected = true;
                        FridayStartTime = new TimeSpan(driverStartScheduleDto.StartHour, driverStartScheduleDto.StartMinute, 0);
                        break;
                    case "Saturday":
                        SaturdaySelected = true;
                        SaturdayStartTime = new TimeSpan(driverStartScheduleDto.StartHour, driverStartScheduleDto.StartMinute, 0);
                        break;
                    case "Sunday":
                        SundaySelected = true;
                        SundayStartTime = new TimeSpan(driverStartScheduleDto.StartHour, driverStartScheduleDto.StartMinute, 0);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Caption text shown with the start-time fields, in French like the day labels below.
        /// </summary>
        string startTimeLabel = "à partir de";
        public string StartTimeLabel
        {
            get { return startTimeLabel; }
            set { SetValue(ref startTimeLabel, value); }
        }

        #region Monday
        /// <summary>
        /// Display text for the Monday row only; the WeekDay values that are stored and sent use
        /// English names, independent of these labels.
        /// </summary>
        string mondayLabel = "Lundi";
        public string MondayLabel
        {
            get { return mondayLabel; }
            set { SetValue(ref mondayLabel, value); }
        }

        /// <summary>
        /// Monday to Friday start selected and Saturday and Sunday unselected. With nothing stored,
        /// the form opens with five days, already enough to pass the three-day minimum in Process.
        /// </summary>
        bool mondaySelected = true;
        public bool MondaySelected
        {
            get { return mondaySelected; }
            // Setting the day also sets MondayStartTimeEnabled to the same value, so the start
            // time is editable only while the day is selected.
            set
            {
                SetValue(ref mondaySelected, value);
                MondayStartTimeEnabled = value;
            }
        }

        /// <summary>
        /// Default start time of 08:00, used for any day the store doesn't override; Process keeps
        /// only its hour and minute components.
        /// </summary>
        TimeSpan mondayStartTime = new TimeSpan(8, 0, 0);
        public TimeSpan MondayStartTime
        {
            get { return mondayStartTime; }
            set
            {
                SetValue(ref mondayStartTime, value);
            }
        }

        bool mondayStartTimeEnabled;
        public bool MondayStartTimeEnabled
        {
            get { return mondayStartTimeEnabled; }
            set { SetValue(ref mondayStartTimeEnabled, value); }
        }
        #endregion

        #region Tuesday
        string tuesdayLabel = "Mardi";
        public string TuesdayLabel
        {
            get { return tuesdayLabel; }
            set { SetValue(ref tuesdayLabel, value); }
        }

        /// <summary>
        /// Same pattern as Monday: the setter ties TuesdayStartTimeEnabled to this flag, and the
        /// default is selected.
        /// </summary>
        bool tuesdaySelected = true;
        public bool TuesdaySelected
        {
            get { return tuesdaySelected; }
            set
            {
                SetValue(ref tuesdaySelected, value);
                TuesdayStartTimeEnabled = value;
            }
        }

        TimeSpan tuesdayStartTime = new TimeSpan(8, 0, 0);
        public TimeSpan TuesdayStartTime
        {
            get { return tuesdayStartTime; }
            set
            {
                SetValue(ref tuesdayStartTime, value);
            }
        }

        bool tuesdayStartTimeEnabled;
        public bool TuesdayStartTimeEnabled
        {
            get { return tuesdayStartTimeEnabled; }
            set { SetValue(ref tuesdayStartTimeEnabled, value); }
        }
        #endregion

        #region Wednesday
        string wednesdayLabel = "Mercredi";
        public string WednesdayLabel
        {
            get { return wednesdayLabel; }
            set { SetValue(ref wednesdayLabel, value); }
        }

        bool wednesdaySelected = true;
        public bool WednesdaySelected
        {
            get { return wednesdaySelected; }
            set
            {
                SetValue(ref wednesdaySelected, value);
                WednesdayStartTimeEnabled = value;
            }
        }

        TimeSpan wednesdayStartTime = new TimeSpan(8, 0, 0);
        public TimeSpan WednesdayStartTime
        {
            get { return wednesdayStartTime; }
            set
            {
                SetValue(ref wednesdayStartTime, value);
            }
        }

        bool wednesdayStartTimeEnabled;
        public bool WednesdayStartTimeEnabled
        {
            get { return wednesdayStartTimeEnabled; }
            set { SetValue(ref wednesdayStartTimeEnabled, value); }
        }
        #endregion

        #region Thursday
        string thursdayLabel = "Jeudi";
        public string ThursdayLabel
        {
            get { return thursdayLabel; }
            set { SetValue(ref thursdayLabel, value); }
        }

        bool thursdaySelected = true;
        public bool ThursdaySelected
        {
            get { return thursdaySelected; }
            set
            {
                SetValue(ref thursdaySelected, value);
                ThursdayStartTimeEnabled = value;
            }
        }

        TimeSpan thursdayStartTime = new TimeSpan(8, 0, 0);
        public TimeSpan ThursdayStartTime
        {
            get { return thursdayStartTime; }
            set
            {
                SetValue(ref thursdayStartTime, value);
            }
        }

        bool thursdayStartTimeEnabled;
        public bool ThursdayStartTimeEnabled
        {
            get { return thursdayStartTimeEnabled; }
            set { SetValue(ref thursdayStartTimeEnabled, value); }
        }
        #endregion

        #region Friday
        string fridayLabel = "Vendredi";
        public string FridayLabel
        {
            get { return fridayLabel; }
            set { SetValue(ref fridayLabel, value); }
        }

        bool fridaySelected = true;
        public bool FridaySelected
        {
            get { return fridaySelected; }
            set
            {
                SetValue(ref fridaySelected, value);
                FridayStartTimeEnabled = value;
            }
        }


        TimeSpan fridayStartTime = new TimeSpan(8, 0, 0);
        public TimeSpan FridayStartTime
        {
            get { return fridayStartTime; }
            set
            {
                SetValue(ref fridayStartTime, value);
            }
        }

        bool fridayStartTimeEnabled;
        public bool FridayStartTimeEnabled
        {
            get { return fridayStartTimeEnabled; }
            set { SetValue(ref fridayStartTimeEnabled, value); }
        }
        #endregion

        #region Saturday
        string saturdayLabel = "Samedi";
        public string SaturdayLabel
        {
            get { return saturdayLabel; }
            set { SetValue(ref saturdayLabel, value); }
        }

        /// <summary>
        /// The first unselected day; its 08:00 start time is saved only if the driver checks it.
        /// </summary>
        bool saturdaySelected = false;
        public bool SaturdaySelected
        {
            get { return saturdaySelected; }
            set
            {
                SetValue(ref saturdaySelected, value);
                SaturdayStartTimeEnabled = value;
            }
        }


        TimeSpan saturdayStartTime = new TimeSpan(8, 0, 0);
        public TimeSpan SaturdayStartTime
        {
            get { return saturdayStartTime; }
            set
            {
                SetValue(ref saturdayStartTime, value);
            }
        }

        bool saturdayStartTimeEnabled;
        public bool SaturdayStartTimeEnabled
        {
            get { return saturdayStartTimeEnabled; }
            set { SetValue(ref saturdayStartTimeEnabled, value); }
        }
        #endregion

        #region Sunday
        string sundayLabel = "Dimanche";
        public string SundayLabel
        {
            get { return sundayLabel; }
            set { SetValue(ref sundayLabel, value); }
        }

        /// <summary>
        /// Left at the bool default, false, like Saturday.
        /// </summary>
        bool sundaySelected;
        public bool SundaySelected
        {
            get { return sundaySelected; }
            set
            {
                SetValue(ref sundaySelected, value);
                SundayStartTimeEnabled = value;
            }
        }


        TimeSpan sundayStartTime = new TimeSpan(8, 0, 0);
        public TimeSpan SundayStartTime
        {
            get { return sundayStartTime; }
            set
            {
                SetValue(ref sundayStartTime, value);
            }
        }

        bool sundayStartTimeEnabled;
        public bool SundayStartTimeEnabled
        {
            get { return sundayStartTimeEnabled; }
            set { SetValue(ref sundayStartTimeEnabled, value); }
        }
        #endregion

        /// <summary>
        /// Each read builds a new Command whose async lambda awaits Process.
        /// </summary>
        public Command NextBtnCmd
        {
            get
            {
                return new Command(async () =>
                {
                    await Process();
                });
            }
        }

        /// <summary>
        /// Runs the whole finish step in order. It calls LoaderView.Pop first and
        /// LoaderView.Dismiss on each early return, leaving the user on this page to change the
        /// choice or retry.
        /// </summary>
        async Task Process()
        {
            LoaderView.Pop();

            List<DriverStartScheduleDto> dtoList = new List<DriverStartScheduleDto>();

            // Counts selected days; it always equals dtoList.Count, so with Monday, Wednesday and
            // Friday checked selectedDayCount is 3 and the check passes.
            int selectedDayCount = 0;
            // Days are checked Monday to Sunday, so dtoList is in week order. Each entry keeps
            // only the Hours and Minutes components of the TimeSpan, so 07:45:30 becomes StartHour
            // 7 and StartMinute 45, and the seconds are dropped.
            if (MondaySelected)
            {
                selectedDayCount++;
                dtoList.Add(new DriverStartScheduleDto()
                {
                    WeekDay = "Monday",
                    StartHour = MondayStartTime.Hours,
                    StartMinute = MondayStartTime.Minutes
                });
            }

            if (TuesdaySelected)
            {
                selectedDayCount++;
                dtoList.Add(new DriverStartScheduleDto()
                {
                    WeekDay = "Tuesday",
                    StartHour = TuesdayStartTime.Hours,
                    StartMinute = TuesdayStartTime.Minutes
                });
            }

            if (WednesdaySelected)
            {
                selectedDayCount++;
                dtoList.Add(new DriverStartScheduleDto()
                {
                    WeekDay = "Wednesday",
                    StartHour = WednesdayStartTime.Hours,
                    StartMinute = WednesdayStartTime.Minutes
                });
            }

            if (ThursdaySelected)
            {
                selectedDayCount++;
                dtoList.Add(new DriverStartScheduleDto()
                {
                    WeekDay = "Thursday",
                    StartHour = ThursdayStartTime.Hours,
                    StartMinute = ThursdayStartTime.Minutes
                });
            }

            if (FridaySelected)
            {
                selectedDayCount++;
                dtoList.Add(new DriverStartScheduleDto()
                {
                    WeekDay = "Friday",
                    StartHour = FridayStartTime.Hours,
                    StartMinute = FridayStartTime.Minutes
                });
            }

            if (SaturdaySelected)
            {
                selectedDayCount++;
                dtoList.Add(new DriverStartScheduleDto()
                {
                    WeekDay = "Saturday",
                    StartHour = SaturdayStartTime.Hours,
                    StartMinute = SaturdayStartTime.Minutes
                });
            }

            if (SundaySelected)
            {
                selectedDayCount++;
                dtoList.Add(new DriverStartScheduleDto()
                {
                    WeekDay = "Sunday",
                    StartHour = SundayStartTime.Hours,
                    StartMinute = SundayStartTime.Minutes
                });
            }

            // Validation runs before anything is written, so a rejected choice leaves the stored
            // schedule and the server untouched. Example: checking only Saturday and Sunday gives
            // a count of 2 and shows this alert.
            if (selectedDayCount < 3)
            {
                await TkPage.DisplayAlert("Erreur", "Vous devez sélectionnez au minimum 3 jours.", "OK");
                LoaderView.Dismiss();
                return;
            }


            // Saves all selected days in one transaction. The second argument to Add asks Realm to
            // update an object with the same primary key instead of failing on a duplicate. Days
            // no longer selected are removed first.
            TkCtx.Db.Write(() =>
            {
                // RemoveAll takes the class name as a string, so the string must match the DTO
                // class name exactly. It clears every stored schedule, not only the days that are
                // now unchecked, before the list is added back.
                TkCtx.Db.RemoveAll("DriverStartScheduleDto");
                foreach (var dto in dtoList)
                {
                    TkCtx.Db.Add(dto, true);
                }
            });

            // The local store is already updated when this server call runs. On a false result the
            // new schedule stays stored locally, and the method returns before registration is
            // marked complete.
            var result = await TkCtx.DriverService.RegisterStartScheduler(dtoList);
            if (!result)
            {
                await TkPage.DisplayAlert("Erreur", "Une erreur est survenue, merci de vérifier vos informations.", "OK");
                LoaderView.Dismiss();
                return;
            }

            // LoadingPage is pushed before the remaining awaited steps, so it is on screen while
            // they run.
            await TkPage.Navigation.PushAsync(new LoadingPage());

            // Expects at least one UserCredentialsDto in the store; First throws
            // InvalidOperationException when there is none, and only that first record is updated.
            var credentials = TkCtx.Db.All<UserCredentialsDto>().First();

            // Realm objects can be changed only inside a Write transaction, so both flags are set
            // together in one.
            TkCtx.Db.Write(() =>
            {

                credentials.LastValidateJustificatoryDate = DateTime.Now;
                credentials.RegisterCompleted = true;
            });

            // Parameters, push registration and rides are awaited one after another, and their
            // results aren't checked here; position tracking starts only after all three have
            // finished.
            await TkCtx.DriverService.GetParams();

            await TkCtx.PlatformCommonService.PushRegister();
            await TkCtx.RideService.GetRides();
            TkCtx.DriverPositionService.StartPositionTracking();

            // A null location only triggers a warning; the method still goes on to build the main
            // pages.
            var location = await TkLocation.GetLocation();

            if (location == null)
            {
                await TkPage.DisplayAlert("GPS inactif", "Pour pouvoir utiliser l'application, le GPS doit être activé.", "Ok");
            }

            var detailPage = new RootPage();

            // Waits 500 ms, then hands a menu page titled "Menu" and the new RootPage to
            // TkPage.SetMasterAndDetailPage as the last step of the flow.
            await Task.Delay(500);

            TkPage.SetMasterAndDetailPage(new MenuPage() { Title = "Menu" }, detailPage, true, true);

        }
    }
}
