/*
 * Renders TkEntry on top of the shared entry renderer. Once the base has painted the background,
 * this renderer turns the element's TextAlignment into native Android gravity flags on the same
 * control.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using PeldaRix.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(PeldaRix.Driver.TkEntry), typeof(PeldaRix.Driver.Droid.TkEntryRendrer))]
namespace PeldaRix.Driver.Droid
{
    public class TkEntryRendrer : BaseEntryRenderer
    {

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            // The base class sets the background colour before alignment is applied here.
            base.OnElementChanged(e);

            if (Control != null && Element != null)
             {
                // The cast assumes this renderer is only registered for TkEntry.
                TkEntry entry = (TkEntry)Element;

                // Only Center, Right and Left are handled, and any other value keeps the gravity
                // the native control already has.
                switch (entry.TextAlignment)
                {
                    case CustomTextAlignment.Center:
                        Control.Gravity = GravityFlags.CenterHorizontal | GravityFlags.CenterVertical;
                        break;
                    case CustomTextAlignment.Right:
                        // Unlike TkEditorRenderer, Right here keeps the text vertically centred.
                        Control.Gravity = GravityFlags.Right | GravityFlags.CenterVertical;
                        break;

                    // Left sets only the vertical flag, so the horizontal position is Android's
                    // default.
                    case CustomTextAlignment.Left:
                        Control.Gravity = GravityFlags.CenterVertical;
                        break;
                }

            }
        }
    }
}
