/*
 * Holds the entered phone number and, from the next button, checks its length, asks the account
 * service to create an account, then pushes the validation page only on success.
 */
using System;
using PeldaRix.Services;
using Xamarin.Forms;

namespace PeldaRix.Driver
{
    public class LoginPage01PhoneVm : BaseVm
    {
        string _phoneNumber;
        public string PhoneNumber { get => _phoneNumber; set => SetValue(ref _phoneNumber, value); }

        public Command NextBtnCmd
        {
            // Each read of this property builds a new Command.
            get => new Command
            (
                async () =>
                {
                    // Only null, empty or under ten characters is rejected, so a nine-character
                    // "061234567" stops here with an alert.
                    if (String.IsNullOrEmpty(PhoneNumber) || PhoneNumber.Length < 10) 
                    {
                        await TkPage.DisplayAlert("Erreur", "Vous devez entrer un numéro de téléphone français valide.", "OK"); 
                        return;
                    }
                    
                    LoaderView.Pop();
                    bool created = await TkCtx.AccountService.Create(PhoneNumber, "");
                    LoaderView.Dismiss();

                    // On false the user stays on this page.
                    if (!created)
                    {
                        await TkPage.DisplayAlert("Erreur", "Une erreur est survenue, merci de vérifier vos informations.", "OK");
                        return;
                    }

                    await TkPage.Navigation.PushAsync(new LoginPage02PhoneValidation(), true);
                }
            );
        }
    }
}
