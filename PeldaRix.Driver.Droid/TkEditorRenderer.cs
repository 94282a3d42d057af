/*
 * Applies a TkEditor's TextAlignment to the native Android editor's gravity when an element
 * attaches. Three alignment values map to gravity flags; any other value leaves the control's
 * gravity as the base renderer set it.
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

[assembly: Xamarin.Forms.ExportRenderer(typeof(PeldaRix.Driver.TkEditor), typeof(PeldaRix.Driver.Droid.TkEditorRenderer))]
namespace PeldaRix.Driver.Droid
{
    public class TkEditorRenderer : EditorRenderer
    {
        #region Constructors

        public TkEditorRenderer() : base(MainActivity.TkAppContext) 
        {
        }

        #endregion
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

             if (Control != null && Element != null)
            {
                // The cast assumes this renderer is attached only to TkEditor elements, as
                // registered by the ExportRenderer attribute above.
                TkEditor editor = (TkEditor)Element;

                switch (editor.TextAlignment)
                {
                    case CustomTextAlignment.Center:
                        // Center combines both axes, so text is centered horizontally and
                        // vertically.
                        Control.Gravity = GravityFlags.CenterHorizontal | GravityFlags.CenterVertical;
                        break;
                    case CustomTextAlignment.Right:
                        // Right sets no vertical flag, unlike Center and Left, so the text is not
                        // centered vertically.
                        Control.Gravity = GravityFlags.Right;
                        break;

                    case CustomTextAlignment.Left:
                        // Left keeps vertical centering together with left alignment.
                        Control.Gravity = GravityFlags.Left | GravityFlags.CenterVertical;
                        break;
                }
                
            }
        }
     }
}
