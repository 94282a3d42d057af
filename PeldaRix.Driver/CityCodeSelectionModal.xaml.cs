/*
 * A modal page for choosing a city code. The constructor binds a view model that shares the given
 * selection contract and hides the navigation bar and back button. Each time the page appears, it
 * focuses the search entry. The hardware back key is sent to the view model's close command.
 */
using PeldaRix.Services;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace PeldaRix.Driver
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CityCodeSelectionModal : ContentPage
    {
        public TkListView CitySearchList { get { return citySearchList; } }

        public CityCodeSelectionModal(IADSCitySelection contract)
        {
            InitializeComponent();
            BindingContext = new CityCodeSelectionModalVm(this, contract);
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            searchEntry.Focus();
            // Puts the caret after any prefilled text; a null Text gives position 0.
            searchEntry.CursorPosition = searchEntry.Text?.Length ?? 0;

        }

        protected override bool OnBackButtonPressed()
        {
            // The back key closes the modal as the arrow does, so the entry can open it again.
            ((CityCodeSelectionModalVm)BindingContext).BackBtnCmd.Execute(null);
            // Returning true marks the back press as handled, so the platform does not pop the
            // page a second time.
            return true;
        }
    }
}
