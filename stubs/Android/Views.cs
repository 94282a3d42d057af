// Stand-in for Android.Views, Android.Widget, Android.Webkit and Android.Graphics: plain views and drawables that
// keep what is set on them, enough for PeldaRix.Driver.Droid's renderers (nothing draws them).
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Views
{
    /// <summary>
    /// These views and drawables draw, measure and lay out nothing, unlike Android's; they only
    /// keep the values set on them.
    /// </summary>
    [Flags]
    public enum WindowManagerFlags { KeepScreenOn = 0x80 }

    [Flags]
    public enum GravityFlags { CenterHorizontal = 0x1, Left = 0x3, Right = 0x5, CenterVertical = 0x10 }

    public class Window
    {
        public WindowManagerFlags Flags { get; private set; }
        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
    }

    public class View
    {
        public View(Context context) { Context = context; }

        public Context Context { get; }
        public Drawable Background { get; set; }
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }
        public int Width { get; protected set; }
        public int Height { get; protected set; }

        /// <summary>
        /// Nothing here raises Click or LongClick, since no touch input reaches these views.
        /// </summary>
        public event EventHandler Click;
        public event EventHandler LongClick;

        public void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom; }
        public virtual void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context) { }
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short,
        Long
    }

    /// <summary>
    /// A toast is written to the screen.
    /// </summary>
    public class Toast
    {
        private readonly string _text;
        private Toast(string text) { _text = text; }
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
        /// <summary>
        /// No popup appears, unlike Android: Show prints one line, TOAST and the text, to standard
        /// output, and the context and duration are ignored.
        /// </summary>
        public void Show() => Xamarin.Forms.Platform.Android.HeadlessPlatform.Print("TOAST " + _text);
    }

    public class EditText : Android.Views.View
    {
        public EditText(Context context) : base(context) { }
        public Android.Views.GravityFlags Gravity { get; set; }
        public Color HintTextColor { get; private set; }
        public void SetHintTextColor(Color color) => HintTextColor = color;
    }

    public class AbsListView : Android.Views.ViewGroup
    {
        public AbsListView(Context context) : base(context) { }
        public int Selector { get; private set; }
        public void SetSelector(int resID) => Selector = resID;
    }
}

namespace Android.Webkit
{
    public class WebSettings
    {
        public bool AllowFileAccessFromFileURLs { get; set; }
    }

    public class WebView : Android.Views.ViewGroup
    {
        public WebView(Context context) : base(context) { }
        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        public void LoadUrl(string url) => Url = url;
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(byte r, byte g, byte b, byte a) { R = r; G = g; B = b; A = a; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }
    }

    public class RectF
    {
        public RectF(float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public float Left, Top, Right, Bottom;
    }

    public class Path
    {
        public enum Direction { Cw, Ccw }

        public RectF Rect { get; private set; }
        public float RadiusX { get; private set; }
        public float RadiusY { get; private set; }

        public void AddRoundRect(RectF rect, float rx, float ry, Direction dir) { Rect = rect; RadiusX = rx; RadiusY = ry; }
    }

    public class Canvas
    {
        public Path Clip { get; private set; }
        public bool ClipPath(Path path) { Clip = path; return path.Rect != null && path.Rect.Right > path.Rect.Left && path.Rect.Bottom > path.Rect.Top; }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable { }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; }
    }

    public class GradientDrawable : Drawable
    {
        public Color Color { get; private set; }
        public int StrokeWidth { get; private set; }
        public Color StrokeColor { get; private set; }
        public float CornerRadius { get; private set; }
        public void SetColor(Color color) => Color = color;
        public void SetStroke(int width, Color color) { StrokeWidth = width; StrokeColor = color; }
        public void SetCornerRadius(float radius) => CornerRadius = radius;
    }

    public class LayerDrawable : Drawable
    {
        public LayerDrawable(Drawable[] layers) { Layers = layers; Insets = new int[layers.Length][]; }
        public Drawable[] Layers { get; }
        public int[][] Insets { get; }
        public void SetLayerInset(int index, int l, int t, int r, int b) => Insets[index] = new[] { l, t, r, b };
    }
}
