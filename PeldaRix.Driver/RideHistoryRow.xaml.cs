/*
 * List row cell whose layout comes from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PeldaRix.Driver
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RideHistoryRow : ViewCell
	{
		public RideHistoryRow ()
		{
			InitializeComponent ();
		}
	}
}
