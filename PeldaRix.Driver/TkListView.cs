using Xamarin.Forms;

namespace PeldaRix.Driver
{
    /// <summary>
    /// Listview class
    /// </summary>
    public class TkListView : ListView
    {
        /// <summary>
        /// The removals find nothing on a fresh instance. They only ensure each handler is
        /// subscribed once.
        /// </summary>
        public TkListView() : base()
        {
            // Tap de prediccion
            ItemTapped -= OnItemTapped;
            ItemTapped += OnItemTapped;

            // Selección de prediccion (navegación por teclado)
            base.ItemSelected -= OnItemSelected;
            // base.ItemSelected is the same event as ItemSelected. This path handles selection
            // moved by the keyboard rather than by a tap.
            base.ItemSelected += OnItemSelected;
        }


        /// <summary>
        /// UWPNoSelectEffectProperty field
        /// </summary>
        public static readonly BindableProperty UWPNoSelectEffectProperty =
            BindableProperty.Create("UWPNoSelectEffect", typeof(bool), typeof(TkListView), false, BindingMode.TwoWay);



        /// <summary>
        /// Get/Set para UWPNoSelectEffect
        /// </summary>
        public bool UWPNoSelectEffect
        {
            get { return (bool)GetValue(UWPNoSelectEffectProperty); }
            set { SetValue(UWPNoSelectEffectProperty, value); }
        }


        /// <summary>
        /// ClicEnabled field
        /// </summary>
        public static readonly BindableProperty ClicEnabledProperty =
            BindableProperty.Create("ClicEnabled", typeof(bool), typeof(TkListView), true, BindingMode.TwoWay);



        /// <summary>
        /// Activa/Desactiva los efectos de click en vista
        /// </summary>
        public bool ClicEnabled
        {
            get { return (bool)GetValue(ClicEnabledProperty); }
            set { SetValue(ClicEnabledProperty, value); }
        }



        /// <summary>
        /// IsPredictionBox field
        /// </summary>
        public static readonly BindableProperty IsPredictionBoxProperty =
            BindableProperty.Create("IsPredictionBox", typeof(bool), typeof(TkListView), false, BindingMode.TwoWay);


        /// <summary>
        /// Activa el comportamiento de box de predicción
        /// </summary>
        public bool IsPredictionBox
        {
            get { return (bool)GetValue(IsPredictionBoxProperty); }
            set { SetValue(IsPredictionBoxProperty, value); }
        }


        /// <summary>
        /// Variable que indica si se do ha navegado por el comportamiento de prediccion
        /// </summary>
        public bool IsNavigatingPredictions { get; set; } = false;



        //
        // ─── ITEM TAPPED (PREDICCION TAPPED) ─────────────────────────────
        //
        public event TkListViewItemTappedEnventHandler TkItemTappedEvent;
        /// <summary>
        /// Public, so the event can also be raised from outside the list. It does nothing without
        /// subscribers.
        /// </summary>
        public void TkItemTapped(object item)
        {
            TkItemTappedEvent?.Invoke(item);
        }
        //
        // ─── ITEM SELCTED (PREDICCION SELECTED) ──────────────────────────
        //
        public event TkListViewItemSelectedEnventHandler TkItemSelectedEvent;
        /// <summary>
        /// Método que provoca SelectedItem
        /// </summary>
        public void TkItemSelected(object item)
        {
            TkItemSelectedEvent?.Invoke(item);
        }

        /// <summary>
        /// Entry que actua como caja principal de las predicciones del autocompletar
        /// </summary>
        public static readonly BindableProperty PredictionsEntryProperty =
            BindableProperty.Create("PredictionsEntry", typeof(TkEntry), typeof(TkListView), default(TkEntry), BindingMode.TwoWay);



        /// <summary>
        /// Get/Set para PredictionsEntry
        /// </summary>
        public TkEntry PredictionsEntry
        {
            get { return (TkEntry)GetValue(PredictionsEntryProperty); }
            set { SetValue(PredictionsEntryProperty, value); }
        }


        /// <summary>
        /// Método VM -> V
        /// Evento Tap de una prediccion
        /// </summary>
        private void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Null arguments are ignored before any selection is cleared.
            if (e == null)
                return;

            // Deseleccionamos
            ((ListView)sender).SelectedItem = null;

            // The selection is cleared before the null-item check, so a tap always leaves nothing
            // selected. Clearing raises ItemSelected with a null item, which OnItemSelected
            // ignores.
            if (e.Item == null)
                return;

            // Lanzamos predicción seleccionada
            TkItemTapped(e.Item);
        }



        /// <summary>
        /// Método VM -> V
        /// Evento Selected de una prediccion
        /// </summary>
        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Deselections, including the clear done in OnItemTapped, arrive here as null and
            // leave IsNavigatingPredictions unchanged.
            if (e.SelectedItem == null)
                return;

            // This is set on every non-null selection and never reset in this class, so code
            // reading it must clear it.
            IsNavigatingPredictions = true;

            // Lanzamos predicción seleccionada
            TkItemSelected(e.SelectedItem);
        }
    }
}
