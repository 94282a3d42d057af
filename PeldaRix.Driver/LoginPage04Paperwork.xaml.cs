/*
 * Builds a compiled XAML page, exposes two of its controls, binds it to a view model that receives
 * the page, and hides the navigation bar and back button.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace PeldaRix.Driver
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage04Paperwork : ContentPage
	{
        public TkEntry AdsInseeEntry { get { return adsInseeEntry; } }
        public Picker OwnerTypeSelector { get { return ownerTypeSelector; } }
        public LoginPage04Paperwork ()
		{
			InitializeComponent ();

            // Runs after InitializeComponent, which assigns the named control fields, so the view
            // model can reach them through the page's properties.
            BindingContext = new LoginPage04PaperworkVm(this);

            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);
        }
	}
}
