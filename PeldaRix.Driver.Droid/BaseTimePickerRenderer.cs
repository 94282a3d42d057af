/*
 * Styles every Forms TimePicker on Android: on attach, the native control takes the element's
 * background color and all padding is set to zero.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.TimePicker), typeof(PeldaRix.Driver.Droid.BaseTimePickerRenderer))]
namespace PeldaRix.Driver.Droid
{
    public class BaseTimePickerRenderer : TimePickerRenderer
    {
        #region Constructors

        public BaseTimePickerRenderer() : base(MainActivity.TkAppContext) 
        {
        }

        #endregion


        protected override void OnElementChanged(ElementChangedEventArgs<TimePicker> e)
        {
            base.OnElementChanged(e);
             if (Control != null && Element != null)
            {
                Control.SetBackgroundColor(Element.BackgroundColor.ToAndroid());
                // Padding is in pixels; zero on each side lets the text fill the control.
                Control.SetPadding(0, 0, 0, 0);

            }

        }
    }
}
