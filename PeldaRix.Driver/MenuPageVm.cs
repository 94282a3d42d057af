/*
 * Exposes the side-menu actions as bindable Xamarin.Forms commands. Each command runs the same
 * sequence: call LoaderView.Pop, toggle the menu through TkPage.OpenCloseMenu, navigate, then call
 * LoaderView.Dismiss. Most targets are pushed onto TkPage's navigation stack; home instead pops to
 * the root, and the how-it-works entry opens an external address.
 */
using System;
using PeldaRix.Services;
using Xamarin.Forms;

namespace PeldaRix.Driver
{
    class MenuPageVm : BaseVm
    {
        /// <summary>
        /// Each read of this property builds a new Command, so a binding that reads it again gets a
        /// fresh instance.
        /// </summary>
        public Command GoAccount
        {
            get
            {
                return new Command(async () =>
                {
                    LoaderView.Pop();
                    TkPage.OpenCloseMenu();
                    // Dismiss runs only after the animated push has finished, so the loader stays
                    // up during the transition.
                    await TkPage.Navigation.PushAsync(new AccountPage(), true);
                    LoaderView.Dismiss();
                });
            }
        }

        public Command GoHome
        {
            get
            {
                return new Command(async () =>
                {
                    LoaderView.Pop();
                    TkPage.OpenCloseMenu();
                    // Pops back to the root page instead of pushing, so the navigation stack
                    // shrinks rather than grows.
                    await TkPage.Navigation.PopToRootAsync();
                    LoaderView.Dismiss();
                });
            }
        }

        public Command GoHistory
        {
            get
            {
                return new Command(async () =>
                {
                    LoaderView.Pop();
                    TkPage.OpenCloseMenu();
                    await TkPage.Navigation.PushAsync(new RideHistoryPage(), true);
                    LoaderView.Dismiss();
                });
            }
        }

        public Command GoEncasement
        {
            get
            {
                return new Command(async () =>
                {
                    LoaderView.Pop();
                    TkPage.OpenCloseMenu();
                    await TkPage.Navigation.PushAsync(new CashingPage(), true);
                    LoaderView.Dismiss();
                });
            }
        }

        public Command GoContact
        {
            get
            {
                return new Command(async () =>
                {
                    LoaderView.Pop();
                    TkPage.OpenCloseMenu();
                    await TkPage.Navigation.PushAsync(new ContactPage(), true);
                    LoaderView.Dismiss();
                });
            }
        }

        public Command GoHowItWorks
        {
            get 
            { return new Command(() => { 
                LoaderView.Pop();
                TkPage.OpenCloseMenu();
                Device.OpenUri(new Uri("https://www.rideservice.example/COMMENT-CA-MARCHE.html"));
                LoaderView.Dismiss();
            }); }
        }


    }
}
