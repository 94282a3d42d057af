/*
 * Shows a TkPdfView on Android by loading the bundled pdf.js viewer from the app assets in the
 * native WebView and passing the element's file path as the viewer's file parameter.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(PeldaRix.Driver.TkPdfView), typeof(PeldaRix.Driver.Droid.PdfViewRenderer))]
namespace PeldaRix.Driver.Droid
{
    public class PdfViewRenderer : WebViewRenderer
    {
        #region Constructors

        public PdfViewRenderer() : base(MainActivity.TkAppContext) 
        {
        }

        #endregion
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                var webView = Element as TkPdfView;

                // The viewer page is itself a file URL, so it needs this setting to read the local
                // PDF.
                Control.Settings.AllowFileAccessFromFileURLs = true;
                // The whole file URL is escaped as one query value, e.g. "/data/a.pdf" becomes
                // file%3A%2F%2F%2Fdata%2Fa.pdf.
                Control.LoadUrl(String.Format("file:///android_asset/pdfjs/web/viewer.html?file={0}", Uri.EscapeDataString("file://" + webView.Uri)));
            }

         }
    }
}
