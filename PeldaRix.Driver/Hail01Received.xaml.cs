/*
 * Shows a received hail as a full-screen page bound to a view model built from the hail id, and
 * blocks going back while the page is visible.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PeldaRix.Services;


namespace PeldaRix.Driver
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Hail01Received : ContentPage
	{
		public Hail01Received(string hailId)
		{
			InitializeComponent();
			this.BindingContext = new Hail01ReceivedVm(hailId);

			NavigationPage.SetHasNavigationBar(this, false);
			NavigationPage.SetHasBackButton(this, false);
		}


		protected override void OnAppearing()
		{
			// Paired with the AllowGoBack(true) call in OnDisappearing, so going back is blocked
			// only while this page is shown.
			TkEvents.AllowGoBack(false);
			base.OnAppearing();
		}


		protected override void OnDisappearing()
		{
			TkEvents.AllowGoBack(true);
			base.OnDisappearing();
		}
	}
}
