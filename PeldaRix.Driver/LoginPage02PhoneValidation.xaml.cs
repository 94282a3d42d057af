/*
 * Runs the login step where the driver enters the SMS confirmation code. The view model checks the
 * code's length, asks the account service to validate the phone, then clears some locally stored
 * driver tables. For an existing user it reloads account data before moving on to the next login
 * page.
 */
using System;
using System.Linq;
using PeldaRix.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PeldaRix.Driver
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage02PhoneValidation : ContentPage
    {
        public LoginPage02PhoneValidation() : base()
        {
            InitializeComponent();
            BindingContext = new LoginPage02PhoneValidationVm();
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);
        }
    }
    public class LoginPage02PhoneValidationVm : BaseVm
    {
        string receivedCode;
        public string ReceivedCode { 
            get { return receivedCode; } 
            set { SetValue(ref receivedCode, value); } 
        }

        /// <summary>
        /// A new Command is built each time this property is read.
        /// </summary>
        public Command NextBtnCmd { get => new Command(async () => {
            // Codes shorter than three characters are rejected before any service call; "12" shows
            // this alert.
            if (String.IsNullOrEmpty(ReceivedCode) || ReceivedCode.Length < 3) {
                await TkPage.DisplayAlert("Erreur","Vous devez entrer un code de confirmation.\nCe code est composé d'au moins 3 chiffres.","OK");
                return;
            }
            // The loader starts only after the local check, so the early return above needs no
            // Dismiss.
            LoaderView.Pop();
            var result = await TkCtx.AccountService.ValidatePhone(ReceivedCode);
            if (!result) {
                await TkPage.DisplayAlert("Erreur", "Merci de saisir ou vérifier le code sms reçu.", "OK");
                LoaderView.Dismiss();
                return;
            }
            // The four tables are emptied inside a single write block.
            TkCtx.Db.Write(() => {
                TkCtx.Db.RemoveAll("DriverPaperworkDto");
                TkCtx.Db.RemoveAll("VehicleDto");
                TkCtx.Db.RemoveAll("DriverStartScheduleDto");
                TkCtx.Db.RemoveAll("DriverDocumentDto");
            });
            // First() needs at least one stored RegistrationDataDto and throws when there is none.
            if (TkCtx.Db.All<RegistrationDataDto>().First().IsExistingUser)
                await TkCtx.DriverService.GetAccountData();
            LoaderView.Dismiss();
            await TkPage.Navigation.PushAsync(new LoginPage03Basics());
        }); }
    }
}
