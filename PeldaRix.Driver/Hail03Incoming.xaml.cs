/*
 * Displays a page for one hail, bound to a view model built from its id, with no navigation bar or
 * back button, and switches TkEvents.AllowGoBack off while the page is shown.
 */
using PeldaRix.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PeldaRix.Driver
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Hail03Incoming : ContentPage
    {
        public Hail03Incoming(string hailId)
        {
            InitializeComponent ();
            BindingContext = new Hail03IncomingVm(hailId);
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
            // Undoes the false set in OnAppearing, so leaving the page restores the setting.
            TkEvents.AllowGoBack(true);
            base.OnDisappearing();
        }
    }
}
