/*
 * Code-behind for a Xamarin.Forms page: it loads its XAML, binds a view model built from the page
 * and ride id, and hides navigation-bar chrome.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PeldaRix.Driver
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Ride03Notation : ContentPage
    {
        public Picker RateReasonSelector => rateReasonSelector;


        public Ride03Notation(string rideId)
        {
            InitializeComponent();
            // Runs after InitializeComponent, so named XAML elements such as rateReasonSelector
            // are already assigned when the view model receives the page.
            BindingContext = new Ride03NotationVm(this, rideId);

            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);
        }
    }
}
