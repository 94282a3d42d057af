/*
 * Builds a Xamarin.Forms page from compiled XAML, binds each instance to its own new
 * LoginPage01PhoneVm, and hides the navigation bar and back button.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PeldaRix.Driver
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage01Phone : ContentPage
    {
        public LoginPage01Phone()
        {
            InitializeComponent();
            BindingContext = new LoginPage01PhoneVm();
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);
        }
    }
}
