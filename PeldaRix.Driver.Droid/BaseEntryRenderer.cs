/*
 * Styles every Forms Entry on Android by copying the element's background color onto the native
 * control whenever an element attaches; later color changes are not applied here.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Entry), typeof(PeldaRix.Driver.Droid.BaseEntryRenderer))]
namespace PeldaRix.Driver.Droid
{
    public class BaseEntryRenderer : EntryRenderer
    {
        #region Constructors

        public BaseEntryRenderer() : base(MainActivity.TkAppContext) 
        {
        }

        #endregion
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            base.OnElementChanged(e);

            // Both are null while the renderer detaches.
            if (Control != null && Element != null)
             {
                 Control.SetBackgroundColor(Element.BackgroundColor.ToAndroid());

            }

        }
    }
}
