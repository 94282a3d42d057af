/*
 * Loads the page's XAML layout, binds it to a new ContactPageVm, and hides the navigation bar and
 * back button.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PeldaRix.Driver
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactPage : ContentPage
    {
        public ContactPage()
        {
            InitializeComponent();
            BindingContext = new ContactPageVm();
            // These attached settings only take effect when the page is hosted in a
            // NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);
        }
    }
}
