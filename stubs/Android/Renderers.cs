// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init and FormsAppCompatActivity.LoadApplication hand over to the
// headless platform (HeadlessPlatform); the renderer classes are plain bases for PeldaRix.Driver.Droid's renderers, which are not run.
using System;
using System.ComponentModel;
using Android.Content;
using Android.OS;
using Android.Widget;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>
        /// Both arguments are ignored here, while in Xamarin.Forms, Init sets up the Android
        /// platform for the given activity.
        /// </summary>
        public static void Init(Context activity, Bundle bundle) => HeadlessPlatform.Init();
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        protected void LoadApplication(Application application) => HeadlessPlatform.LoadApplication(application, OnBackPressed);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup where TElement : VisualElement
    {
        public VisualElementRenderer(Context context) : base(context) { }

        /// <summary>
        /// Element and Control are never assigned in this stub and stay null, while the real
        /// renderers set them when an element is attached.
        /// </summary>
        public TElement Element { get; private set; }
        public global::Android.Views.ViewGroup ViewGroup => this;

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context) { }

        public TNativeView Control { get; private set; }
    }

    public class DatePickerRenderer : ViewRenderer<DatePicker, EditText> { public DatePickerRenderer(Context context) : base(context) { } }
    public class TimePickerRenderer : ViewRenderer<TimePicker, EditText> { public TimePickerRenderer(Context context) : base(context) { } }
    public class PickerRenderer : ViewRenderer<Picker, EditText> { public PickerRenderer(Context context) : base(context) { } }
    public class EntryRenderer : ViewRenderer<Entry, EditText> { public EntryRenderer(Context context) : base(context) { } }
    public class EditorRenderer : ViewRenderer<Editor, EditText> { public EditorRenderer(Context context) : base(context) { } }
    public class ListViewRenderer : ViewRenderer<ListView, AbsListView> { public ListViewRenderer(Context context) : base(context) { } }
    public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView> { public WebViewRenderer(Context context) : base(context) { } }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self) =>
            new global::Android.Graphics.Color((byte)(byte.MaxValue * self.R), (byte)(byte.MaxValue * self.G), (byte)(byte.MaxValue * self.B), (byte)(byte.MaxValue * self.A));
    }

    public static class ContextExtensions
    {
        // One pixel a dp: the headless screen has the baseline density.
        public static float ToPixels(this Context self, double dp) => (float)dp;
    }
}
