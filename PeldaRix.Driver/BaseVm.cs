/*
 * Base view model that provides property-change notification through a SetValue helper, plus
 * shared back and menu commands that act through TkPage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;


using PeldaRix.Services;

using Xamarin.Forms;

namespace PeldaRix.Driver
{
    public abstract class BaseVm : BindableObject, INotifyPropertyChanged
    {
        #region EVENT
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Protected Override Methodes
        /// <summary>
        /// Raises only the PropertyChanged event declared here, which hides BindableObject's own;
        /// the base implementation is not called.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns early when the default equality comparer finds the values equal, so no event
        /// fires; CallerMemberName supplies the calling property's name.
        /// </summary>
        public void SetValue<T>(ref T backingField, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingField, value)) return;
            backingField = value;
            OnPropertyChanged(propertyName);
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each read builds a new Command; this one pops the current page off the navigation stack.
        /// </summary>
        public virtual Xamarin.Forms.Command BackBtnCmd
        {
            get
            {
                return new Xamarin.Forms.Command(async () =>
                {
                    await TkPage.Navigation.PopAsync();
                });
            }
        }

        public virtual Xamarin.Forms.Command MenuBtnCmd
        {
            get
            {
                return new Xamarin.Forms.Command(() =>
                {
                    TkPage.OpenCloseMenu();
                });
            }
        }
        #endregion
    }
}
