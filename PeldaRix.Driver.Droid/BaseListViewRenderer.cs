/*
 * Sets a fixed selector resource on every Forms ListView's native control each time an element
 * attaches.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.ListView), typeof(PeldaRix.Driver.Droid.BaseListViewRenderer))]
namespace PeldaRix.Driver.Droid
{
    public class BaseListViewRenderer : ListViewRenderer
    {
        #region Constructors
        public BaseListViewRenderer() : base(MainActivity.TkAppContext)
        {
        }
        #endregion

        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);

             if (Control != null)
            {
                // SetSelector(int) takes a resource id, so this value must be an id in the app's
                // generated resources.
                var colorID = 2131165302;
                Control.SetSelector(colorID);
             }

        }
    }
}
