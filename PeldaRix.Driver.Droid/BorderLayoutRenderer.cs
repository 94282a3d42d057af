/*
 * Renders TkBorderLayout as an Android view group whose border, corners and padding are drawn by
 * BorderLayoutRendererVisual.UpdateBackground, called on attach and again on every element
 * property change. Tap and long-press are forwarded to the element's commands.
 */
using Android.Content;
using Android.Views;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(PeldaRix.Driver.TkBorderLayout), typeof(PeldaRix.Driver.Droid.BorderLayoutRenderer))]
namespace PeldaRix.Driver.Droid
{
    public class BorderLayoutRenderer : VisualElementRenderer<TkBorderLayout>
    {
        public BorderLayoutRenderer() : base(MainActivity.TkAppContext)
        {

        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Any changed property, not just border ones, rebuilds the background drawables and
            // padding.
            BorderLayoutRendererVisual.UpdateBackground(Element, ViewGroup);
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<TkBorderLayout> e)
        {
            base.OnElementChanged(e);
            BorderLayoutRendererVisual.UpdateBackground(Element, ViewGroup);

            // The handlers of an earlier element are removed, so one tap runs its command once.
            LongClick -= OnLongClick;
            Click -= OnClick;
            if (Element == null) return;

            // Handlers are wired only here, so a command first set after attachment takes effect
            // only when the element changes again.
            if (Element.LongPressCommand != null)
                LongClick += OnLongClick;

            if (Element.TapCommand != null)
                Click += OnClick;
        }

        /// <summary>
        /// Runs the command directly, without checking CanExecute.
        /// </summary>
        void OnLongClick(object sender, System.EventArgs args) => Element.LongPressCommand.Execute(Element.LongPressCommandParameter);

        void OnClick(object s, System.EventArgs args) => Element.TapCommand.Execute(Element.TapCommandParameter);
    }
}
