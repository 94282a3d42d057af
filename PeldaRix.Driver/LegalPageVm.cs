/*
 * Reads the embedded driver terms HTML resource once, at construction, and exposes it as a web
 * view source for binding.
 */
using System.IO;
using System.Reflection;
using Xamarin.Forms;

namespace PeldaRix.Driver
{
    class LegalPageVm : BaseVm
    {
        public LegalPageVm()
        {
            var assembly = typeof(LegalPageVm).GetTypeInfo().Assembly;
            Stream stream = assembly.GetManifestResourceStream("PeldaRix.Driver.CGU_Chauffeur.html");
            // If the resource is not found, WebVS stays null and the web view has nothing to show.
            if (stream == null) return;
            var htmlWebViewSource = new HtmlWebViewSource();
            using (StreamReader reader = new StreamReader(stream))
            {
                htmlWebViewSource.Html = reader.ReadToEnd();
            }
            WebVS = htmlWebViewSource;
        }

        HtmlWebViewSource webVS;

        public HtmlWebViewSource WebVS
        {
            set => SetValue(ref webVS, value);
            get => webVS;
        }
    }
}
