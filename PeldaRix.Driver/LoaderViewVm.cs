/*
 * Declares two parameterless loader-view delegate types and a view model holding one Visibility
 * flag, whose setter goes through the inherited SetValue.
 */
using Xamarin.Forms;

namespace PeldaRix.Driver
{
    public delegate void DismissLoaderViewEventHandler();
    public delegate void PopLoaderViewEventHandler();

    internal class LoaderViewVm : BaseVm
    {
        private bool visibility;
        public bool Visibility 
        { 
            get => visibility; 
            set => SetValue(ref visibility, value); 
        }
    }   
}
