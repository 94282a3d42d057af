/*
 * Backs a driver sign-up screen for vehicle details. The constructor prefills the bindable
 * properties from the first stored vehicle record. The next command checks brand, model, colour
 * and seat count, then builds a vehicle record from those values plus the licence plate of the
 * stored paperwork record, and registers it through the driver service. Every setter goes through
 * SetValue so bound views see changes. On success the command pushes the next sign-up page; on a
 * failed check or registration it shows an alert and stays.
 */
using System.Linq;
using PeldaRix.Services;
using Xamarin.Forms;

namespace PeldaRix.Driver {
    public class LoginPage05VehicleVm : BaseVm {
        string vehicleBrand;
        string vehicleModel;
        bool electricOrHybrid;
        string vehicleColor;
        string _seatsNum;
        bool nextBtnVisibility;
        bool creditCardAccepted;
        bool amexAccepted;
        bool petAccepted;
        bool babySeat;
        bool healthInsuranceAgreement;
        bool specialNeedVehicle;
        bool wiFi;

        /// <summary>
        /// Only the first stored vehicle is read; with none, the text fields stay null and the
        /// flags false, so the form starts empty.
        /// </summary>
        public LoginPage05VehicleVm() {
            var vehicle = TkCtx.Db.All<VehicleDto>().FirstOrDefault();
            if(vehicle != null) {
                VehicleBrand = vehicle.Manufacturer;
                VehicleModel = vehicle.Model;
                ElectricOrHybrid = vehicle.ElectricOrHybrid;
                VehicleColor = vehicle.Color;
                // Converted to text because SeatsNum is string-typed for binding, even though the
                // record holds a number.
                SeatsNum = vehicle.SeatsNum.ToString();
                CreditCardAccepted = vehicle.CreditCardAccepted;
                AmexAccepted = vehicle.AmexAccepted;
                PetAccepted = vehicle.PetAccepted;
                BabySeat = vehicle.BabySeat;
                HealthInsuranceAgreement = vehicle.HealthInsuranceAgreement;
                SpecialNeedVehicle = vehicle.SpecialNeedVehicle;
                WiFi = vehicle.WiFi;
            }
        }

        public string VehicleBrand {
            get => vehicleBrand;
            set => SetValue(ref vehicleBrand, value);
        }
        public string VehicleModel {
            get => vehicleModel;
            set => SetValue(ref vehicleModel, value);
        }
        public bool ElectricOrHybrid {
            get => electricOrHybrid;
            set => SetValue(ref electricOrHybrid, value);
        }
        public string VehicleColor {
            get => vehicleColor;
            set => SetValue(ref vehicleColor, value);
        }
        /// <summary>
        /// Kept as text so the bound entry can hold any input; it is parsed to an int only when the
        /// next command runs.
        /// </summary>
        public string SeatsNum {
            get => _seatsNum;
            set => SetValue(ref _seatsNum, value);
        }
        public bool NextBtnVisibility {
            get => nextBtnVisibility;
            set => SetValue(ref nextBtnVisibility, value);
        }
        public bool CreditCardAccepted {
            get => creditCardAccepted;
            set => SetValue(ref creditCardAccepted, value);
        }
        public bool AmexAccepted {
            get => amexAccepted;
            set => SetValue(ref amexAccepted, value);
        }
        public bool PetAccepted {
            get => petAccepted;
            set => SetValue(ref petAccepted, value);
        }
        public bool BabySeat {
            get => babySeat;
            set => SetValue(ref babySeat, value);
        }
        public bool HealthInsuranceAgreement {
            get => healthInsuranceAgreement;
            set => SetValue(ref healthInsuranceAgreement, value);
        }
        public bool SpecialNeedVehicle {
            get => specialNeedVehicle;
            set => SetValue(ref specialNeedVehicle, value);
        }
        public bool WiFi {
            get => wiFi;
            set => SetValue(ref wiFi, value);
        }

        /// <summary>
        /// A new Command is built on every read of this property, so each binding gets its own
        /// instance.
        /// </summary>
        public Command NextBtnCmd {
            get {
                return new Command(async () => {
                    // Every failing check appends to one message, so all problems appear in a
                    // single alert; for example an empty brand plus seats "0" gives two lines.
                    var msg = "";
                    if(string.IsNullOrEmpty(VehicleBrand)) msg += "La marque du véhicule est obligatoire\n";
                    if(string.IsNullOrEmpty(VehicleModel)) msg += "Le modèle du véhicule est obligatoire\n";
                    if(string.IsNullOrEmpty(VehicleColor)) msg += "La couleur du véhicule est obligatoire\n";
                    // Empty, non-numeric text and 0 are rejected here.
                    if(!int.TryParse(SeatsNum, out int seatsNum) || seatsNum == 0) msg += "Le nombre de siège disponible ne peut être égale à 0";
                    if(!string.IsNullOrEmpty(msg)) {
                        await TkPage.DisplayAlert("Erreur", msg, "OK");
                        return;
                    }

                    // LoaderView.Pop is reached only after the checks pass, so the early return
                    // above needs no Dismiss, while both exits below call it.
                    LoaderView.Pop();
                    // Requires a stored paperwork record, since First throws when there is none.
                    // Its licence plate is copied into the vehicle because this screen does not
                    // ask for one.
                    DriverPaperworkDto paperwork = TkCtx.Db.All<DriverPaperworkDto>().First();
                    // SeatsNum takes the int parsed during the check above rather than reparsing
                    // the text.
                    VehicleDto vehicle = new VehicleDto {
                        Manufacturer = VehicleBrand,
                        Model = VehicleModel,
                        LicencePlate = paperwork.VehicleLicencePlate,
                        ElectricOrHybrid = ElectricOrHybrid,
                        Color = VehicleColor,
                        SeatsNum = seatsNum,
                        CreditCardAccepted = CreditCardAccepted,
                        AmexAccepted = AmexAccepted,
                        PetAccepted = PetAccepted,
                        BabySeat = BabySeat,
                        HealthInsuranceAgreement = HealthInsuranceAgreement,
                        SpecialNeedVehicle = SpecialNeedVehicle,
                        WiFi = WiFi
                    };
                    bool registered = await TkCtx.DriverService.RegisterVehicle(vehicle);
                    if(!registered) {
                        // The alert is awaited before Dismiss, so the loader is dismissed only
                        // after the driver closes the alert.
                        await TkPage.DisplayAlert("Erreur", "Une erreur est survenue, merci de vérifier vos informations.", "OK");
                        LoaderView.Dismiss();
                        return;
                    }
                    LoaderView.Dismiss();
                    // Dismiss runs before the push so the loader is gone when the next page
                    // appears.
                    await TkPage.Navigation.PushAsync(new LoginPage06Justificatory());
                });
            }
        }
    }
}
