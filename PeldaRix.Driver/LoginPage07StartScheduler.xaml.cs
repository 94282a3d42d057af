/*
 * Code-behind of a login page: loads the compiled XAML, binds it to a new
 * LoginPage07StartSchedulerVm, and hides the navigation bar and back button.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PeldaRix.Driver
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage07StartScheduler : ContentPage
    {
        public LoginPage07StartScheduler()
        {
            InitializeComponent();
            BindingContext = new LoginPage07StartSchedulerVm();
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);
        }
    }
}
