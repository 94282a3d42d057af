/*
 * Extends WebView with two string bindable properties, Uri and Filename, each defaulting to null,
 * so XAML and bindings can set them.
 */
using System;
using Xamarin.Forms;

namespace PeldaRix.Driver
{
    public class TkPdfView : WebView
    {
        /// <summary>
        /// The Uri wrapper below reads and writes through GetValue and SetValue, so bindings and
        /// direct assignment share one stored value.
        /// </summary>
        public static readonly BindableProperty UriProperty = BindableProperty.Create(
            propertyName: "Uri",
            returnType: typeof(string),
            declaringType: typeof(TkPdfView),
            defaultValue: default(string));

        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }

        public static readonly BindableProperty FilenameProperty = BindableProperty.Create(
            propertyName: "Filename",
            returnType: typeof(string),
            declaringType: typeof(TkPdfView),
            defaultValue: default(string));

        public string Filename
        {
            get { return (string)GetValue(FilenameProperty); }
            set { SetValue(FilenameProperty, value); }
        }
    }
}
