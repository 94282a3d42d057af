/*
 * Static Pop and Dismiss raise shared events that every constructed LoaderView subscribes to, so
 * each instance sets its own view model's Visibility to true or false.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PeldaRix.Driver
{
    public partial class LoaderView : StackLayout
    {
        public static bool IsActive { get; private set; }
        private static event PopLoaderViewEventHandler PopLoaderViewEvent;
        private static event DismissLoaderViewEventHandler DismissLoaderViewEvent;

        public static void Pop()
        {
            // If no LoaderView has been constructed, the event is null and the call does nothing.
            PopLoaderViewEvent?.Invoke();
        }

        public static void Dismiss()
        {
            DismissLoaderViewEvent?.Invoke();
        }

        public LoaderView()
        {
            InitializeComponent();
            BindingContext = new LoaderViewVm();
            // The handlers attach to static events, so one Pop reaches every instance built so
            // far.
            PopLoaderViewEvent += OnPopLoaderViewEvent;
            DismissLoaderViewEvent += OnDismissLoaderViewEvent;
        }

        private void OnPopLoaderViewEvent()
        {
            ((LoaderViewVm)BindingContext).Visibility = true;
        }

        private void OnDismissLoaderViewEvent()
        {
            ((LoaderViewVm)BindingContext).Visibility = false;
        }
    }
}
