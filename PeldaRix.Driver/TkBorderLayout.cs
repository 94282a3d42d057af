/*
 * Declares a content container whose shape, stroke, and tap and long-press commands are bindable
 * properties, so XAML, styles and view models can set or bind them. Each CLR property only wraps
 * GetValue and SetValue on its static BindableProperty field. The class holds the values and does
 * no drawing and no command calls itself. A changed value raises the usual property-change
 * notification, which a renderer can react to.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace PeldaRix.Driver
{
    /// <summary>
    /// Holds one child inside a rounded background with an optional stroke; the Android renderer
    /// draws it and runs TapCommand on a click and LongPressCommand on a long click.
    /// </summary>
    public class TkBorderLayout : ContentView
    {
        /// <summary>
        /// The default is written 0d because BindableProperty.Create checks the default value
        /// against the declared type. A plain 0 is an int and would be rejected when the field is
        /// initialised.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(TkBorderLayout), 0d);

        public static readonly BindableProperty IsCircleProperty =
            BindableProperty.Create(nameof(IsCircle), typeof(bool), typeof(TkBorderLayout), false);

        /// <summary>
        /// A Thickness gives each side its own width, and the default is zero on all four sides.
        /// </summary>
        public static readonly BindableProperty StrokeThicknessProperty =
            BindableProperty.Create(nameof(StrokeThickness), typeof(Thickness), typeof(TkBorderLayout), default(Thickness));

        /// <summary>
        /// The stroke is Transparent by default, so it stays invisible until a colour is set, even
        /// when StrokeThickness is not zero.
        /// </summary>
        public static readonly BindableProperty StrokeProperty =
            BindableProperty.Create(nameof(Stroke), typeof(Color), typeof(TkBorderLayout), Color.Transparent);

        /// <summary>
        /// No default value is given, so both commands and both parameters are null until they are
        /// set or bound.
        /// </summary>
        public static readonly BindableProperty TapCommandProperty =
            BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(TkBorderLayout));

        public static readonly BindableProperty TapCommandParameterProperty =
            BindableProperty.Create(nameof(TapCommandParameter), typeof(object), typeof(TkBorderLayout));

        public static readonly BindableProperty LongPressCommandProperty =
            BindableProperty.Create(nameof(LongPressCommand), typeof(ICommand), typeof(TkBorderLayout));

        public static readonly BindableProperty LongPressCommandParameterProperty =
            BindableProperty.Create(nameof(LongPressCommandParameter), typeof(object), typeof(TkBorderLayout));

        public double CornerRadius
        {
            // Going through GetValue and SetValue instead of a field lets bindings, styles and
            // change notifications see every change.
            get => (double)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public bool IsCircle
        {
            get => (bool)GetValue(IsCircleProperty);
            set => SetValue(IsCircleProperty, value);
        }

        public Thickness StrokeThickness
        {
            get => (Thickness)GetValue(StrokeThicknessProperty);
            set => SetValue(StrokeThicknessProperty, value);
        }

        public Color Stroke
        {
            get => (Color)GetValue(StrokeProperty);
            set => SetValue(StrokeProperty, value);
        }

        public ICommand TapCommand
        {
            get => (ICommand)GetValue(TapCommandProperty);
            set => SetValue(TapCommandProperty, value);
        }

        public object TapCommandParameter
        {
            get => GetValue(TapCommandParameterProperty);
            set => SetValue(TapCommandParameterProperty, value);
        }

        public ICommand LongPressCommand
        {
            get => (ICommand)GetValue(LongPressCommandProperty);
            set => SetValue(LongPressCommandProperty, value);
        }

        public object LongPressCommandParameter
        {
            get => GetValue(LongPressCommandParameterProperty);
            set => SetValue(LongPressCommandParameterProperty, value);
        }
    }
}
