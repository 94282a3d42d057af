/*
 * Adds a bindable border colour and border width to the standard date picker; the class only
 * stores them, for a platform renderer to read.
 */
using Xamarin.Forms;

namespace PeldaRix.Driver
{
    public class TkDatePicker : DatePicker
    {
        /// <summary>
        /// Color.Default marks the colour as unset, and BorderWidth starts at 0.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(TkDatePicker), Color.Default);

        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.Create(nameof(BorderWidth), typeof(int), typeof(TkDatePicker), default(int));

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public int BorderWidth
        {
            get => (int)GetValue(BorderWidthProperty);
            set => SetValue(BorderWidthProperty, value);
        }
    }
}
