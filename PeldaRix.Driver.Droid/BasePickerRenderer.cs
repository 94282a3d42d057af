/*
 * Registers a renderer for every Xamarin.Forms Picker. It builds the native control against the
 * shared app context and paints that control with the element's own background colour.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Picker), typeof(PeldaRix.Driver.Droid.BasePickerRenderer))]
namespace PeldaRix.Driver.Droid
{
    public class BasePickerRenderer : PickerRenderer
    {

        /// <summary>
        /// The base constructor is given MainActivity.TkAppContext, so that context must be set
        /// before any picker is rendered.
        /// </summary>
        public BasePickerRenderer() : base(MainActivity.TkAppContext) 
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            // Base must run first so that Control exists.
            base.OnElementChanged(e);
            if (Control != null && Element != null)
                Control.SetBackgroundColor(Element.BackgroundColor.ToAndroid());
        }
    }
    }
