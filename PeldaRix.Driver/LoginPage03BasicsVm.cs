/*
 * Runs one registration step: it prefills name and email from the first stored credentials record,
 * checks the fields and terms acceptance when the next command runs, sends the basics to the
 * driver service behind a loader, then pushes the paperwork page. A second command opens the legal
 * page.
 */
using System;
using System.Linq;
using PeldaRix.Services;
using Xamarin.Forms;

namespace PeldaRix.Driver
{
    public class LoginPage03BasicsVm : BaseVm
    {
        #region attributes

        private string _firstname;

        private string _lastname;

        private string _email;

        private bool _CGUaccepted;

        #endregion

        #region ctor

        public LoginPage03BasicsVm()
        {
            // Only the first stored credentials record is used; with none, the three fields stay
            // null and the user fills them in.
            var creds = TkCtx.Db.All<UserCredentialsDto>().FirstOrDefault();
            if (creds != null)
            {
                Firstname = creds.FirstName;
                Lastname = creds.LastName;
                Email = creds.Email;
            }
        }

        #endregion

        #region properties

        public string Firstname
        {
            get { return _firstname; }
            set { SetValue(ref _firstname, value); }
        }

        public string Lastname
        {
            get { return _lastname; }
            set { SetValue(ref _lastname, value); }
        }

        public string Email
        {
            get { return _email; }
            set { SetValue(ref _email, value); }
        }

        public bool CGUaccepted
        {
            get { return _CGUaccepted; }
            set { SetValue(ref _CGUaccepted, value); }
        }

        /// <summary>
        /// Being expression-bodied, each read of this property builds a new Command.
        /// </summary>
        public Command NextBtnCmd => new Command(async () =>
        {

            if (string.IsNullOrEmpty(Lastname) || string.IsNullOrEmpty(Firstname) || string.IsNullOrEmpty(Email))
            {
                await TkPage.DisplayAlert("Erreur", "Merci de remplir tous les champs du formulaire.", "OK");
                return;
            }

            // Whitespace-only input such as "   " passed the empty check and is caught here;
            // otherwise any text containing both "@" and "." passes, e.g. "a.b@c".
            if (string.IsNullOrWhiteSpace(Email) || !Email.Contains("@") || !Email.Contains("."))
            {
                await TkPage.DisplayAlert("Erreur", "L'email n'est pas valide.", "OK");
                return;
            }

			// Checks run in order, and the first that fails shows its alert and stops the command.
			if(!CGUaccepted)
			{
				await TkPage.DisplayAlert("Erreur", "Les CGU doivent être acceptées.", "OK");
				return;
			}

                // The loader covers the service call; the paperwork page is pushed only after
                // registration completes.
                LoaderView.Pop();

                var basics = new UserRegisterBasicsDto
                {
                    Firstname = Firstname,
                    Lastname = Lastname,
                    Email = Email
                };
                await TkCtx.DriverService.RegisterBasics(basics);
                LoaderView.Dismiss();

                await TkPage.Navigation.PushAsync(new LoginPage04Paperwork());

        });

        public Command GoCGU => new Command(async () =>
        {
            await TkPage.Navigation.PushAsync(new LegalPage());
        });

        #endregion
    }
}
