/*
 * A Xamarin.Forms page that binds to a view model built from a hail id and hides its navigation
 * bar and back button.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PeldaRix.Driver
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Hail04TravellerProblem
    {
        public Picker RateReasonSelector => rateReasonSelector;

        public Hail04TravellerProblem(string hailId)
        {
            // Must run before the view model receives this page, since it assigns named controls
            // such as rateReasonSelector.
            InitializeComponent();    
            BindingContext = new Hail04TravellerProblemVm(this, hailId);
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);
        }
    }
}
