/*
 * Builds a login page from compiled XAML, binds it to a new LoginPage05VehicleVm, and hides the
 * navigation bar and back button.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PeldaRix.Driver
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage05Vehicle : ContentPage
    {
        public LoginPage05Vehicle()
        {
            InitializeComponent();
            // Each page instance gets its own view model instance.
            BindingContext = new LoginPage05VehicleVm();
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false); 
        }
    }
}
