/*
 * Code-behind of a login page: loads the compiled XAML, binds it to a new
 * LoginPage06JustificatoryVm, and hides the navigation bar and back button.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PeldaRix.Driver
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage06Justificatory : ContentPage
    {
        public LoginPage06Justificatory()
        {
            InitializeComponent();
            BindingContext = new LoginPage06JustificatoryVm();
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);
        }
    }
}
