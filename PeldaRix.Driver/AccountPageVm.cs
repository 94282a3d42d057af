/*
 * Holds the driver's account form. Initialize fills it from the local store, first refreshing that
 * store from the server when online. SaveInfo validates the form, sends one combined update and,
 * only if the server accepts it, rewrites the local records. UpdateFilledStates turns the current
 * values into the per-section flags that the page headers bind to, and it also refreshes the
 * inherited document flag. The ADS city exists in two forms: the entry shows the city's name,
 * while the store and the update carry its code through SelectedADSCity.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PeldaRix.Services;
using Xamarin.Forms;

namespace PeldaRix.Driver
{
    /// <summary>
    /// View model of the account page: the driver's account as stored on the phone (refreshed
    /// from the server first), each section's filled state, and saving the edits to the server
    /// and then to the local store.
    /// </summary>
    public class AccountPageVm : JustificatoryVm, IInitializable, IADSCitySelection
    {
        private string _phoneNumber, _email, _firstName, _lastName, _areaNumber, _professionalLicence;
        private string _adsInsee, _adsNumber, _licenceOwnerName;
        private int _selectedOwnerTypeIndex;
        private CityCodeDto _selectedADSCity;
        private string _vehicleLicencePlate, _vehicleManufacturer, _vehicleModel, _vehicleColor, _vehicleSeatsNum;
        private bool _electricOrHybrid, _creditCardAccepted, _amexAccepted, _petAccepted, _babySeat, _healthInsuranceAgreement, _specialNeedVehicle, _wiFi;
        private bool _isBasicInfoFilled, _isDriverInfoFilled, _isADSInfoFilled, _isVehiculeInfoFilled, _isStartSchedulesFilled;

        /// <summary>
        /// Guards against pushing the city modal twice; it is set just before the push.
        /// </summary>
        public bool CitySelectionIsVisible { get; set; }

        /// <summary>
        /// Empty until Initialize runs, then holds seven rows from Monday to Sunday; a row is a
        /// working day when IsDaySelected is set.
        /// </summary>
        public ObservableCollection<StartSchedule> StartSchedules { get; } = new ObservableCollection<StartSchedule>();

        #region Section states
        public bool IsBasicInfoFilled { get => _isBasicInfoFilled; set => SetValue(ref _isBasicInfoFilled, value); }
        public bool IsDriverInfoFilled { get => _isDriverInfoFilled; set => SetValue(ref _isDriverInfoFilled, value); }
        public bool IsADSInfoFilled { get => _isADSInfoFilled; set => SetValue(ref _isADSInfoFilled, value); }
        public bool IsVehiculeInfoFilled { get => _isVehiculeInfoFilled; set => SetValue(ref _isVehiculeInfoFilled, value); }
        public bool IsStartSchedulesFilled { get => _isStartSchedulesFilled; set => SetValue(ref _isStartSchedulesFilled, value); }

        public string BasicInfoValidationMessage => "Merci de renseigner votre email";
        public string DriverInfoValidationMessage => "Merci de renseigner vos informations de chauffeur";
        public string ADSInfoValidationMessage => "Merci de renseigner les informations de votre ADS";
        public string VehicleInfoValidationMessage => "Merci de renseigner les informations de votre véhicule";
        /// <summary>
        /// Shown both in the schedules header and in the save alert when fewer than three days are
        /// selected.
        /// </summary>
        public string StartSchedulesValidationMessage => "Vous devez sélectionnez au minimum 3 jours.";
        #endregion

        #region Account
        public string PhoneNumber { get => _phoneNumber; set => SetValue(ref _phoneNumber, value); }
        public string Email { get => _email; set => SetValue(ref _email, value); }
        public string FirstName { get => _firstName; set => SetValue(ref _firstName, value); }
        public string LastName { get => _lastName; set => SetValue(ref _lastName, value); }
        public string AreaNumber { get => _areaNumber; set => SetValue(ref _areaNumber, value); }
        public string ProfessionalLicence { get => _professionalLicence; set => SetValue(ref _professionalLicence, value); }
        public string ADSInsee { get => _adsInsee; set => SetValue(ref _adsInsee, value); }
        public string ADSNumber { get => _adsNumber; set => SetValue(ref _adsNumber, value); }
        public string LicenceOwnerName { get => _licenceOwnerName; set => SetValue(ref _licenceOwnerName, value); }
        public int SelectedOwnerTypeIndex { get => _selectedOwnerTypeIndex; set => SetValue(ref _selectedOwnerTypeIndex, value); }
        public CityCodeDto SelectedADSCity { get => _selectedADSCity; set => SetValue(ref _selectedADSCity, value); }
        #endregion

        #region Vehicle
        public string VehicleLicencePlate { get => _vehicleLicencePlate; set => SetValue(ref _vehicleLicencePlate, value); }
        public string VehicleManufacturer { get => _vehicleManufacturer; set => SetValue(ref _vehicleManufacturer, value); }
        public string VehicleModel { get => _vehicleModel; set => SetValue(ref _vehicleModel, value); }
        public string VehicleColor { get => _vehicleColor; set => SetValue(ref _vehicleColor, value); }
        public string VehicleSeatsNum { get => _vehicleSeatsNum; set => SetValue(ref _vehicleSeatsNum, value); }
        public bool ElectricOrHybrid { get => _electricOrHybrid; set => SetValue(ref _electricOrHybrid, value); }
        public bool CreditCardAccepted { get => _creditCardAccepted; set => SetValue(ref _creditCardAccepted, value); }
        public bool AmexAccepted { get => _amexAccepted; set => SetValue(ref _amexAccepted, value); }
        public bool PetAccepted { get => _petAccepted; set => SetValue(ref _petAccepted, value); }
        public bool BabySeat { get => _babySeat; set => SetValue(ref _babySeat, value); }
        public bool HealthInsuranceAgreement { get => _healthInsuranceAgreement; set => SetValue(ref _healthInsuranceAgreement, value); }
        public bool SpecialNeedVehicle { get => _specialNeedVehicle; set => SetValue(ref _specialNeedVehicle, value); }
        public bool WiFi { get => _wiFi; set => SetValue(ref _wiFi, value); }
        #endregion

        /// <summary>
        /// The getter builds a new Command on every read, so the guard has to live in the view
        /// model's flag rather than in the command; a tap while the flag is set does nothing.
        /// </summary>
        public Command OpenCitySelectionCommand => new Command(async () =>
        {
            // The modal writes the chosen city back through IADSCitySelection.
            if (CitySelectionIsVisible) return;
            CitySelectionIsVisible = true;
            await TkPage.Navigation.PushModalAsync(new CityCodeSelectionModal(this));
        });

        public Command SaveInfoCommand => new Command(async () => await SaveInfo());

        /// <summary>
        /// The loader stays up for the whole load; offline, the page shows only what the local
        /// store already holds.
        /// </summary>
        public async Task Initialize()
        {
            LoaderView.Pop();
            if (TkCtx.IsConnected())
            {
                await TkCtx.DriverService.GetAccountData();
            }

            // Only the first credentials row is read; with none, the four account fields become
            // null.
            var creds = TkCtx.Db.All<UserCredentialsDto>().FirstOrDefault();
            PhoneNumber = creds?.Phone;
            Email = creds?.Email;
            FirstName = creds?.FirstName;
            LastName = creds?.LastName;

            // Without stored paperwork, the driver and ADS fields keep their current values
            // instead of being cleared.
            var paperwork = TkCtx.Db.All<DriverPaperworkDto>().FirstOrDefault();
            if (paperwork != null)
            {
                AreaNumber = paperwork.AreaNumber;
                ProfessionalLicence = paperwork.ProfessionalLicence;
                ADSNumber = paperwork.ADSNumber;
                LicenceOwnerName = paperwork.LicenceOwnerName;
                // Same rule as the sign-up step: anything but "individual" is a company.
                SelectedOwnerTypeIndex = string.IsNullOrEmpty(paperwork.LicenceOwnerType) || paperwork.LicenceOwnerType == "individual" ? 0 : 1;
                // ADSInsee first holds the stored code. When the online lookup returns a city, the
                // entry switches to the city's name, e.g. code C with name N leaves ADSInsee = N
                // and SelectedADSCity carrying C. Offline, or when the lookup returns null, the
                // code stays in the entry.
                ADSInsee = paperwork.ADSInsee;
                // The store keeps the city's code; the entry shows its name.
                if (!string.IsNullOrEmpty(paperwork.ADSInsee) && TkCtx.IsConnected())
                {
                    SelectedADSCity = await TkCtx.DriverService.GetCity(paperwork.ADSInsee);
                    if (SelectedADSCity != null) ADSInsee = SelectedADSCity.Name;
                }
            }

            // Likewise, without a stored vehicle the vehicle fields keep their current values.
            var vehicle = TkCtx.Db.All<VehicleDto>().FirstOrDefault();
            if (vehicle != null)
            {
                VehicleLicencePlate = vehicle.LicencePlate;
                VehicleManufacturer = vehicle.Manufacturer;
                VehicleModel = vehicle.Model;
                VehicleColor = vehicle.Color;
                // The seat count is an int in the store and text in the form; UpdateFilledStates
                // parses it back.
                VehicleSeatsNum = vehicle.SeatsNum.ToString();
                ElectricOrHybrid = vehicle.ElectricOrHybrid;
                CreditCardAccepted = vehicle.CreditCardAccepted;
                AmexAccepted = vehicle.AmexAccepted;
                PetAccepted = vehicle.PetAccepted;
                BabySeat = vehicle.BabySeat;
                HealthInsuranceAgreement = vehicle.HealthInsuranceAgreement;
                SpecialNeedVehicle = vehicle.SpecialNeedVehicle;
                WiFi = vehicle.WiFi;
            }

            // One row per weekday, Monday first; a day without a stored schedule is off at 08:00.
            var schedules = TkCtx.Db.All<DriverStartScheduleDto>().ToList();
            // Cleared first so that running Initialize again replaces the seven rows instead of
            // appending seven more.
            StartSchedules.Clear();
            foreach (var day in new[] { DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday, DayOfWeek.Saturday, DayOfWeek.Sunday })
            {
                // Stored rows match by the enum name, e.g. "Tuesday". A stored Tuesday at 7 h 30
                // gives a selected Tuesday starting at 07:30, while an unstored Monday gives an
                // unselected row at 08:00. If a day has duplicate rows, the first one wins.
                var stored = schedules.FirstOrDefault(s => s.WeekDay == day.ToString());
                StartSchedules.Add(new StartSchedule
                {
                    Day = day,
                    IsDaySelected = stored != null,
                    StartTime = stored != null ? new TimeSpan(stored.StartHour, stored.StartMinute, 0) : new TimeSpan(8, 0, 0)
                });
            }

            // Runs after every field is set, so the headers reflect the loaded data.
            UpdateFilledStates();
            LoaderView.Dismiss();
        }

        /// <summary>
        /// Recomputes every section flag from the current field values; it is called on load and at
        /// the start of each save.
        /// </summary>
        private void UpdateFilledStates()
        {
            // Null and empty both count as missing, but whitespace counts as filled.
            IsBasicInfoFilled = !string.IsNullOrEmpty(PhoneNumber) && !string.IsNullOrEmpty(Email);
            IsDriverInfoFilled = !string.IsNullOrEmpty(FirstName) && !string.IsNullOrEmpty(LastName)
                && !string.IsNullOrEmpty(AreaNumber) && !string.IsNullOrEmpty(ProfessionalLicence);
            IsADSInfoFilled = !string.IsNullOrEmpty(ADSInsee) && !string.IsNullOrEmpty(ADSNumber) && !string.IsNullOrEmpty(LicenceOwnerName);
            // The seats entry must parse to a positive int: "4" passes, while "0", "-1", "four" or
            // an empty entry fail.
            IsVehiculeInfoFilled = !string.IsNullOrEmpty(VehicleLicencePlate) && !string.IsNullOrEmpty(VehicleManufacturer)
                && !string.IsNullOrEmpty(VehicleModel) && !string.IsNullOrEmpty(VehicleColor)
                && int.TryParse(VehicleSeatsNum, out int seats) && seats > 0;
            // Needs at least three selected days, e.g. Monday, Wednesday and Friday pass, but two
            // days fail.
            IsStartSchedulesFilled = StartSchedules.Count(s => s.IsDaySelected) >= 3;
            // Refreshes the inherited document flag as well, so one call updates every header.
            UpdateJustificatoryState();
        }

        /// <summary>
        /// Validates, sends, then stores: local records change only after the server accepts the
        /// update, so a failed request leaves the store as it was.
        /// </summary>
        private async Task SaveInfo()
        {
            UpdateFilledStates();
            // A gap in any of the four form sections gives one general alert, and the schedule
            // gets its own message afterwards. The document flag plays no part in this check.
            if (!IsBasicInfoFilled || !IsDriverInfoFilled || !IsADSInfoFilled || !IsVehiculeInfoFilled)
            {
                await TkPage.DisplayAlert("Erreur", "Merci de remplir tous les champs du formulaire.", "OK");
                return;
            }
            if (!IsStartSchedulesFilled)
            {
                await TkPage.DisplayAlert("Erreur", StartSchedulesValidationMessage, "OK");
                return;
            }

            LoaderView.Pop();
            // Takes only the names and email from the form; the token, account type, phone and
            // flags are copied from the stored credentials, and First expects that row to exist.
            var creds = TkCtx.Db.All<UserCredentialsDto>().First();
            // Paperwork may be missing, in which case TaxiId, Color and SeatsNum go out as null
            // and Doubling as false.
            var paperwork = TkCtx.Db.All<DriverPaperworkDto>().FirstOrDefault();
            var update = new DriverDataUpdateDto
            {
                Basics = new UserCredentialsDto
                {
                    AccountType = creds.AccountType,
                    AuthToken = creds.AuthToken,
                    Phone = creds.Phone,
                    FirstName = FirstName,
                    LastName = LastName,
                    Email = Email,
                    RegisterCompleted = creds.RegisterCompleted,
                    LastValidateJustificatoryDate = creds.LastValidateJustificatoryDate,
                    PaymentDocumentsUploaded = creds.PaymentDocumentsUploaded,
                    TotalHailHistory = creds.TotalHailHistory
                },
                Paperwork = new DriverPaperworkDto
                {
                    TaxiId = paperwork?.TaxiId,
                    AreaNumber = AreaNumber,
                    ProfessionalLicence = ProfessionalLicence,
                    LicenceOwnerName = LicenceOwnerName,
                    LicenceOwnerType = SelectedOwnerTypeIndex == 0 ? "individual" : "company",
                    VehicleLicencePlate = VehicleLicencePlate,
                    // A city picked in the modal gives its code; otherwise the stored code stays.
                    ADSInsee = SelectedADSCity?.Code ?? paperwork?.ADSInsee,
                    ADSNumber = ADSNumber,
                    Color = paperwork?.Color,
                    SeatsNum = paperwork?.SeatsNum,
                    Doubling = paperwork?.Doubling ?? false
                },
                Vehicle = EditedVehicle(TkCtx.Db.All<VehicleDto>().FirstOrDefault()),
                StartSchedule = StartSchedules.Where(s => s.IsDaySelected).Select(s => new DriverStartScheduleDto
                {
                    WeekDay = s.Day.ToString(),
                    StartHour = s.StartTime.Hours,
                    StartMinute = s.StartTime.Minutes
                }).ToList()
            };

            // Only selected days are sent, each split into the hour and minute of its start, e.g.
            // Friday at 06:45 becomes StartHour 6 and StartMinute 45. A false result shows an
            // alert and returns before the store is touched.
            if (!await TkCtx.DriverService.AccountDataUpdate(update))
            {
                await TkPage.DisplayAlert("Erreur", "Une erreur est survenue, merci de vérifier vos informations.", "OK");
                LoaderView.Dismiss();
                return;
            }

            // One write block updates the credentials row in place and replaces the paperwork and
            // schedule rows. Removing before adding leaves a single paperwork row, which
            // Initialize reads with FirstOrDefault.
            TkCtx.Db.Write(() =>
            {
                creds.FirstName = FirstName;
                creds.LastName = LastName;
                creds.Email = Email;
                TkCtx.Db.RemoveAll(nameof(DriverPaperworkDto));
                TkCtx.Db.Add(update.Paperwork);
                TkCtx.Db.Add(update.Vehicle, true);
                // Days switched off are removed, so only the saved schedule remains.
                TkCtx.Db.RemoveAll(nameof(DriverStartScheduleDto));
                foreach (var schedule in update.StartSchedule)
                {
                    TkCtx.Db.Add(schedule, true);
                }
            });
            LoaderView.Dismiss();
        }

        /// <summary>
        /// A copy of the stored vehicle with this page's edits; fields the page doesn't show keep
        /// their stored values.
        /// </summary>
        private VehicleDto EditedVehicle(VehicleDto stored)
        {
            // int.Parse throws on text that isn't a number; it gets valid input because SaveInfo
            // calls this only after the filled check has proved VehicleSeatsNum a positive int.
            var vehicle = new VehicleDto
            {
                LicencePlate = VehicleLicencePlate,
                Manufacturer = VehicleManufacturer,
                Model = VehicleModel,
                Color = VehicleColor,
                SeatsNum = int.Parse(VehicleSeatsNum),
                ElectricOrHybrid = ElectricOrHybrid,
                CreditCardAccepted = CreditCardAccepted,
                AmexAccepted = AmexAccepted,
                PetAccepted = PetAccepted,
                BabySeat = BabySeat,
                HealthInsuranceAgreement = HealthInsuranceAgreement,
                SpecialNeedVehicle = SpecialNeedVehicle,
                WiFi = WiFi
            };
            // With no stored vehicle, the result has no VehicleId, and every field the page
            // doesn't show keeps its VehicleDto default.
            if (stored == null) return vehicle;

            vehicle.VehicleId = stored.VehicleId;
            vehicle.AirConditionned = stored.AirConditionned;
            vehicle.Horodateur = stored.Horodateur;
            vehicle.LastTechnicalCheck = stored.LastTechnicalCheck;
            vehicle.TechnicalCheckValidity = stored.TechnicalCheckValidity;
            vehicle.ElectronicToll = stored.ElectronicToll;
            vehicle.FreshDrink = stored.FreshDrink;
            vehicle.Tablet = stored.Tablet;
            vehicle.DvdPlayer = stored.DvdPlayer;
            vehicle.Taximetre = stored.Taximetre;
            vehicle.EveryDestination = stored.EveryDestination;
            vehicle.NfcCCAccepted = stored.NfcCCAccepted;
            vehicle.Gps = stored.Gps;
            vehicle.Engine = stored.Engine;
            vehicle.Rely = stored.Rely;
            vehicle.BankCheckAccepted = stored.BankCheckAccepted;
            vehicle.Luxury = stored.Luxury;
            vehicle.HorsePower = stored.HorsePower;
            vehicle.ModelYear = stored.ModelYear;
            vehicle.BikeAccepted = stored.BikeAccepted;
            return vehicle;
        }
    }
}
