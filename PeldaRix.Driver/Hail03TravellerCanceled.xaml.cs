/*
 * Full-screen page that binds to a view model built from the approach-charge flag and blocks going
 * back while it is shown, stopping that view model's timer only once the page is no longer the top
 * of the stack.
 */
using PeldaRix.Services;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PeldaRix.Driver
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Hail03TravellerCanceled : ContentPage
    {
        public Hail03TravellerCanceled(bool approachChargeAuthorized = false)
        {
            InitializeComponent();
            this.BindingContext = new Hail03TravellerCanceledVm(approachChargeAuthorized);
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);
        }

        protected override void OnAppearing()
        {
            // Paired with the re-enable in OnDisappearing.
            TkEvents.AllowGoBack(false);
            base.OnAppearing();
        }
        protected override void OnDisappearing()
        {
            // Going to the background leaves this page on top: its countdown goes on.
            if (TkPage.Navigation.NavigationStack.LastOrDefault() != this)
                ((Hail03TravellerCanceledVm)this.BindingContext).StopTimer();
            // Runs on every disappearance, background included, so going back is never left
            // blocked.
            TkEvents.AllowGoBack(true);
            base.OnDisappearing();
        }
    }
}
