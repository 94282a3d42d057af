/*
 * Renders TkPicker on top of the shared picker renderer. After the base paints the background, the
 * element's TextAlignment becomes native gravity, and its PlaceholderColor becomes the hint text
 * colour of the control.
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


[assembly: Xamarin.Forms.ExportRenderer(typeof(PeldaRix.Driver.TkPicker), typeof(PeldaRix.Driver.Droid.TkPickerRenderer))]
namespace PeldaRix.Driver.Droid
{
    /// <summary>
    /// It has no constructor of its own, so it is built through BasePickerRenderer and also needs
    /// MainActivity.TkAppContext set beforehand.
    /// </summary>
    public class TkPickerRenderer : BasePickerRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            // The base class applies the background colour first.
            base.OnElementChanged(e);

            if (Control != null && Element != null)
            {
                // The cast assumes this renderer is only registered for TkPicker.
                TkPicker picker = (TkPicker)Element;

                // This uses the same mapping as TkEntryRendrer, and an unlisted alignment value
                // leaves the native gravity as it was.
                switch (picker.TextAlignment)
                {
                    case CustomTextAlignment.Center:
                        Control.Gravity = GravityFlags.CenterHorizontal | GravityFlags.CenterVertical;
                        break;
                    case CustomTextAlignment.Right:
                        Control.Gravity = GravityFlags.Right | GravityFlags.CenterVertical;
                        break;

                    // Left gives only the vertical flag and relies on the default horizontal
                    // placement.
                    case CustomTextAlignment.Left:
                        Control.Gravity = GravityFlags.CenterVertical;
                        break;

                }
                // Applied after alignment and whatever the alignment value is.
                Control.SetHintTextColor(picker.PlaceholderColor.ToAndroid());
            }
        }
    }
}
