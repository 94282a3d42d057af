/*
 * Page that builds its own view model, hides the navigation bar and back button, opens a mail link
 * for a tapped label, and awaits Initialize on an IInitializable binding context.
 */
using System;
using System.Threading;
using PeldaRix.Driver;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PeldaRix.Driver
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountPage : ContentPage
    {
        /// <summary>
        /// One slot, so overlapping binding-context changes run Initialize one at a time.
        /// </summary>
        internal SemaphoreSlim ReadLock { get; } = new SemaphoreSlim(1, 1);

        public AccountPage()
        {
            InitializeComponent();
            // Assigning BindingContext raises OnBindingContextChanged, which starts
            // initialization.
            BindingContext = new AccountPageVm();
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);
        }

        void EmailLabel_Tapped(object sender, EventArgs e)
        {
            var label = sender as Label;

            if (label != null)
            {
                Device.OpenUri(new Uri("mailto:" + label.Text));
            }
        }

        protected override async void OnBindingContextChanged()
        {
            if (BindingContext is IInitializable initializableViewModel)
            {
                try
                {
                    await ReadLock.WaitAsync();

                    await initializableViewModel.Initialize();
                }
                finally
                {
                    ReadLock.Release();
                }
            }

            // Base handling runs only after any initialization has finished.
            base.OnBindingContextChanged();
        }
    }
}
