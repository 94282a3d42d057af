/*
 * Code-behind for a XAML page that builds its view model from a ride id, hides the navigation bar
 * and back button, and blocks going back only while the page is on screen.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Messaging;
using PeldaRix.Services;

namespace PeldaRix.Driver
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Ride02Outboarding : ContentPage
    {
        public Picker PayModeSelector { get { return payModeSelector; } }

        public Ride02Outboarding(string rideId)
        {
            InitializeComponent();

            // Runs after InitializeComponent because the view model receives this page and may
            // read controls such as the picker.
            this.BindingContext = new Ride02OutboardingVm(this, rideId);
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);
        }

        protected override void OnAppearing()
        {
            TkEvents.AllowGoBack(false);
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // Undoes the block set in OnAppearing so other pages can go back again.
            TkEvents.AllowGoBack(true);
            base.OnDisappearing();
        }
    }
}
