/*
 * Extends the Forms editor with a bindable text alignment of the custom alignment type, which
 * defaults to left and binds two-way.
 */
using PeldaRix.Services;
using Xamarin.Forms;

namespace PeldaRix.Driver
{
    public class TkEditor : Editor
    {
        public static readonly BindableProperty TextAlignmentProperty =
            BindableProperty.Create(nameof(TextAlignment), typeof(CustomTextAlignment), typeof(TkEditor), CustomTextAlignment.Left, BindingMode.TwoWay);

        public CustomTextAlignment TextAlignment
        {
            get { return (CustomTextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }
    }
}
