/*
 * Declares a parameterless void delegate type for entry auto-submit subscribers.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace PeldaRix.Driver
{
    public delegate void TkEntryAutoSubmitEventHandler();
}
