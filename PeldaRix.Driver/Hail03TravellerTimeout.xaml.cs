/*
 * Page that binds a Hail03TravellerTimeoutVm built from the approach-charge flag and hides the
 * navigation bar and back button. It switches TkEvents.AllowGoBack off while shown and back on
 * when hidden, and stops the view model's timer only once the page is no longer last on the TkPage
 * navigation stack.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PeldaRix.Services;

namespace PeldaRix.Driver
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Hail03TravellerTimeout : ContentPage
    {
        public Hail03TravellerTimeout(bool approachChargeAuthorized = false)
        {
            InitializeComponent();
            // Callers that omit the argument get a view model built with false.
            BindingContext = new Hail03TravellerTimeoutVm(approachChargeAuthorized);
            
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
            // Going to the background leaves this page on top: its countdown goes on.
            if (TkPage.Navigation.NavigationStack.LastOrDefault() != this)
                ((Hail03TravellerTimeoutVm) BindingContext).StopTimer();
            // This runs even when the timer was left running, so AllowGoBack is switched back on
            // when the app goes to the background too.
            TkEvents.AllowGoBack(true);
            base.OnDisappearing();
        }
    }
}
