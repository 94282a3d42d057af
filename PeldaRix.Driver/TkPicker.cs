/*
 * Extends the standard picker with three bindable values. The PeldaRix.Services using brings in
 * CustomTextAlignment, the app's own enum, which is the type of TextAlignment. Each property only
 * wraps GetValue and SetValue, and nothing in this class draws.
 */
using PeldaRix.Services;
using Xamarin.Forms;

namespace PeldaRix.Driver
{
    /// <summary>
    /// Picker whose text alignment, placeholder colour and border colour the Android renderer
    /// applies.
    /// </summary>
    public class TkPicker : Picker
    {
        /// <summary>
        /// The alignment is CustomTextAlignment.Left when nothing is set.
        /// </summary>
        public static readonly BindableProperty TextAlignmentProperty =
            BindableProperty.Create(nameof(TextAlignment), typeof(CustomTextAlignment), typeof(TkPicker), CustomTextAlignment.Left);

        /// <summary>
        /// Color.Default for both colours means unset, so the platform keeps its own colours until
        /// a value is given.
        /// </summary>
        public static readonly BindableProperty PlaceholderColorProperty =
            BindableProperty.Create(nameof(PlaceholderColor), typeof(Color), typeof(TkPicker), Color.Default);

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(TkPicker), Color.Default);

        public CustomTextAlignment TextAlignment
        {
            get => (CustomTextAlignment)GetValue(TextAlignmentProperty);
            set => SetValue(TextAlignmentProperty, value);
        }

        public Color PlaceholderColor
        {
            get => (Color)GetValue(PlaceholderColorProperty);
            set => SetValue(PlaceholderColorProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }
    }
}
