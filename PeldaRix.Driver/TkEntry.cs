using PeldaRix.Services;
using Xamarin.Forms;

namespace PeldaRix.Driver
{

    /// <summary>
    /// Clase principal de entry
    /// </summary>
    public class TkEntry : Entry
    {
        /// <summary>
        /// Evento que lanza autosubmit
        /// </summary>
        public event TkEntryAutoSubmitEventHandler AutoSubmitEvent;

        /// <summary>
        /// Metodo para lanzar evento AutoSubmit
        /// </summary>
        public void AutoSubmit()
        {
            // Does nothing when no handler is attached. IsAutoSubmit is not checked here, so
            // callers decide when auto-submit fires.
            AutoSubmitEvent?.Invoke();
        }


        /// <summary>
        /// Propiedad TextAlignment
        /// </summary>
        public static readonly BindableProperty TextAlignmentProperty =
            BindableProperty.Create(nameof(TextAlignment), typeof(CustomTextAlignment), typeof(TkEntry), CustomTextAlignment.Left, BindingMode.TwoWay);

        /// <summary>
        /// Get/Set de TextAlignment
        /// </summary>
        public CustomTextAlignment TextAlignment
        {
            // Every property of this entry binds two-way, so a value changed on the control is
            // written back to the bound source.
            get { return (CustomTextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }


        /// <summary>
        /// Propiedad BorderRadius
        /// </summary>
        public static readonly BindableProperty BorderRadiusProperty =
            BindableProperty.Create(nameof(BorderRadius), typeof(int), typeof(TkEntry), default(int), BindingMode.TwoWay);

        /// <summary>
        /// Get/Set de BorderRadius
        /// </summary>
        public int BorderRadius
        {
            // default(int) is 0, so the entry has no rounded corners unless a radius is set.
            get { return (int)GetValue(BorderRadiusProperty); }
            set { SetValue(BorderRadiusProperty, value); }
        }



        /// <summary>
        /// Propiedad BorderWidth
        /// </summary>
        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.Create(nameof(BorderWidth), typeof(int), typeof(TkEntry), default(int), BindingMode.TwoWay);

        /// <summary>
        /// Get/Set de BorderWidth
        /// </summary>
        public int BorderWidth
        {
            // Also defaults to 0, meaning no border width unless one is set.
            get { return (int)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }



        /// <summary>
        /// Propiedad BorderColor
        /// </summary>
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(string), typeof(TkEntry), "#000000", BindingMode.TwoWay);

        /// <summary>
        /// Get/Set de BorderColor
        /// </summary>
        public string BorderColor
        {
            // The colour is held as a string, defaulting to "#000000". Nothing here parses it, so
            // its format must suit whatever reads it.
            get { return (string)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }



        /// <summary>
        /// Propiedad IsAutoSubmit
        /// </summary>
        public static readonly BindableProperty IsAutoSubmitProperty =
            BindableProperty.Create(nameof(IsAutoSubmit), typeof(bool), typeof(TkEntry), default(bool), BindingMode.TwoWay);

        /// <summary>
        /// Get/Set de IsAutoSubmit
        /// </summary>
        public bool IsAutoSubmit
        {
            get { return (bool)GetValue(IsAutoSubmitProperty); }
            set { SetValue(IsAutoSubmitProperty, value); }
        }


        /// <summary>
        /// Propiedad FocusNext
        /// </summary>
        public static readonly BindableProperty FocusNextProperty =
            BindableProperty.Create(nameof(FocusNext), typeof(VisualElement), typeof(TkEntry), default(VisualElement), BindingMode.TwoWay);

        /// <summary>
        /// Get/Set de FocusNext
        /// </summary>
        public VisualElement FocusNext
        {
            // Null unless set.
            get { return (VisualElement)GetValue(FocusNextProperty); }
            set { SetValue(FocusNextProperty, value); }
        }


        /// <summary>
        /// Campo para seleccionar todo el texto en focus
        /// </summary>
        public static readonly BindableProperty SelectAllOnFocusProperty =
            BindableProperty.Create(nameof(SelectAllOnFocus), typeof(bool), typeof(TkEntry), default(bool), BindingMode.TwoWay);

        /// <summary>
        /// Get/Set de SelectAllOnFocus
        /// </summary>
        public bool SelectAllOnFocus
        {
            get { return (bool)GetValue(SelectAllOnFocusProperty); }
            set { SetValue(SelectAllOnFocusProperty, value); }
        }


        /// <summary>
        /// Pairs with TkListView.PredictionsEntry. Nothing links the two references, so both sides
        /// must be assigned for the entry and its suggestion list to refer to each other.
        /// </summary>
        public static readonly BindableProperty PredictionsListProperty =
            BindableProperty.Create(nameof(PredictionsList), typeof(TkListView), typeof(TkEntry), default(TkListView), BindingMode.TwoWay);

        /// <summary>
        /// Get/Set de PredictionsList
        /// </summary>
        public TkListView PredictionsList
        {
            get { return (TkListView)GetValue(PredictionsListProperty); }
            set { SetValue(PredictionsListProperty, value); }
        }
    }
}
