/*
 * Shows a confirmation page for one hail id, backed by a view model built from that id, with no
 * navigation bar or back button. Going back stays blocked while the page is shown and is allowed
 * again when it leaves, when the view model's timer also stops if the page is no longer on top.
 */
using PeldaRix.Services;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PeldaRix.Driver
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Hail02CustomerConfirm : ContentPage
    {
        public Hail02CustomerConfirm(string hailId)
        {
            InitializeComponent();

            BindingContext = new Hail02CustomerConfirmVm(hailId);

            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);
        }

        protected override void OnAppearing()
        {
            TkEvents.AllowGoBack(false);
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // The cast relies on BindingContext still holding the view model set in the
            // constructor; replacing it with another type would throw InvalidCastException here.
            var viewModel = ((Hail02CustomerConfirmVm)BindingContext);
            // Going to the background leaves this page on top: its countdown and polling go on.
            if (TkPage.Navigation.NavigationStack.LastOrDefault() != this)
                viewModel.StopTimer();

            TkEvents.AllowGoBack(true);
            base.OnDisappearing();

        }

    }
}
