/*
 * Builds the cashing screen from compiled XAML and binds it to a new CashingPageVm.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PeldaRix.Driver
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CashingPage : ContentPage
    {
        public CashingPage()
        {
            InitializeComponent();
            // Each page instance gets its own view model, which the XAML bindings read from.
            BindingContext = new CashingPageVm();
        }
    }
}
