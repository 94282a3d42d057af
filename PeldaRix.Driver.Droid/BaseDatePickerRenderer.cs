/*
 * Styles every Forms DatePicker on Android: each time an element attaches, the native control
 * takes the element's background color and centers its text vertically.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.DatePicker), typeof(PeldaRix.Driver.Droid.BaseDatePickerRenderer))]
namespace PeldaRix.Driver.Droid
{
    public class BaseDatePickerRenderer : DatePickerRenderer
    {
        #region Constructors

        public BaseDatePickerRenderer() : base(MainActivity.TkAppContext) 
        {
        }

        #endregion
        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            base.OnElementChanged(e);

            // Control or Element is null when the element is being detached, so styling is skipped.
            if (Control == null || Element == null) return;

            Control.SetBackgroundColor(Element.BackgroundColor.ToAndroid());
            // Assigning Gravity replaces the whole value, so any horizontal gravity from the
            // default control is dropped.
            Control.Gravity = Android.Views.GravityFlags.CenterVertical;

         }
    }
}
