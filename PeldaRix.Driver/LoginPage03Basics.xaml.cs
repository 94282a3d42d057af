/*
 * Shows a login page with no navigation bar, bound to a new LoginPage03BasicsVm, and passes false
 * to TkEvents.AllowGoBack while it is on screen and true when it leaves.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PeldaRix.Services;

namespace PeldaRix.Driver
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage03Basics : ContentPage
    {
        public LoginPage03Basics()
        {
            InitializeComponent();
            BindingContext = new LoginPage03BasicsVm();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            TkEvents.AllowGoBack(false);
            base.OnAppearing();
        }

        protected override void OnDisappearing ()
        {
            // Pairs with the false in OnAppearing, so leaving this page restores the setting.
            TkEvents.AllowGoBack (true);
            base.OnDisappearing ();
        }
    }
}
