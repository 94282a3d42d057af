/*
 * Code-behind for a Xamarin.Forms page that exposes its XAML list and date picker, binds to a view
 * model given the page itself, and hides the navigation bar.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PeldaRix.Driver
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RideHistoryPage : ContentPage
    {
        public TkListView RideList => rideList;
        public TkDatePicker DatePicker => datePicker;

        public RideHistoryPage()
        {
            InitializeComponent();

            // Follows InitializeComponent, so the view model receives a page whose named controls
            // already exist.
            BindingContext = new RideHistoryPageVm(this);

            //Configuración de la cabecera
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);
        }
    }
}
