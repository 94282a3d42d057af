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

            // Rebuilds the whole background on every property change, not only for stroke or
            // colour changes.
            BorderLayoutRendererVisual.UpdateBackground(Element, ViewGroup);
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<TkBorderLayout> e)
        {
            base.OnElementChanged(e);
            // Runs before the null check, so UpdateBackground must cope with Element being null
            // during detach.
            BorderLayoutRendererVisual.UpdateBackground(Element, ViewGroup);

            if (Element == null) return;

            // Handlers are added on each element change and never removed, so re-attaching the
            // renderer adds a further handler each time.
            if (Element.LongPressCommand != null)
                LongClick += (sender, args) => Element.LongPressCommand.Execute(Element.LongPressCommandParameter);

            if (Element.TapCommand != null)
                Click += (s, args) => Element.TapCommand.Execute(Element.TapCommandParameter);
        }
    }
}
