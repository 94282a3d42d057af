/*
 * Builds a Xamarin.Forms page bound to a new MenuPageVm, with the navigation bar and back button
 * hidden.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PeldaRix.Driver
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage
    {
        public MenuPage()
        {
            InitializeComponent();

            BindingContext = new MenuPageVm();

            // These attached properties only take effect when the page is shown inside a
            // NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);
        }
    }
}
