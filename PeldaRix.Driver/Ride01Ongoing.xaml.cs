/*
 * Shows a ride in progress: the page binds to a view model built from the ride id, hides the
 * navigation bar and back button, and passes false to TkEvents.AllowGoBack while visible, then
 * true once it disappears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PeldaRix.Services;

namespace PeldaRix.Driver
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Ride01Ongoing : ContentPage
    {
        public Ride01Ongoing(string rideId)
        {
            InitializeComponent();
            BindingContext = new Ride01OngoingVm(rideId);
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
            // Restores the setting turned off in OnAppearing, so pages shown after this one are
            // not left with it off.
            TkEvents.AllowGoBack(true);
            base.OnDisappearing();
        }
    }
}
