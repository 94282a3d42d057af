/*
 * Shows the legal page, with its XAML bindings served by a new LegalPageVm created for each page
 * instance.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PeldaRix.Driver
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LegalPage : ContentPage
    {
        public LegalPage()
        {
            InitializeComponent();
            BindingContext = new LegalPageVm();
            
            // Hiding both the bar and its back button removes the navigation bar's own controls
            // for leaving this page.
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);
        }
    }
}
