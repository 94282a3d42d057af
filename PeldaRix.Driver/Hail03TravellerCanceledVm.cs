using System;
using Xamarin.Forms;
using PeldaRix.Services;

namespace PeldaRix.Driver
{
    public class Hail03TravellerCanceledVm : BaseVm
    {
        private TkTimer _timer;
        /// <summary>
        /// Set only by StopTimer; once true, GoHome returns at once, so neither the button nor the
        /// countdown can send the driver home.
        /// </summary>
        private bool _stopTimer;

        /// <summary>
        /// Seconds left before the automatic return; each tick subtracts one, so with 30 the return
        /// happens on the 30th tick.
        /// </summary>
        private int _timeout = 30;

        private Color _bgColor = Color.FromHex("0F5E85");

        public Hail03TravellerCanceledVm(bool approachChargeAuthorized = false)
        {
            if (approachChargeAuthorized)
            {
                BgColor = Color.FromHex("CC0000"); 
                // #CC0000
            }

            _timer = new TkTimer(TimerCallbackHandler, null, 1000, 1000);
        }

        public Color BgColor
        {
            get => _bgColor;
            set => SetValue(ref _bgColor, value);
        }


        public Command GoHomeCmd => new Command(() => GoHome());

        private void GoHome()
        {
            if (_stopTimer)
            {
                return;
            }

            DriverStatusDto.SetStatus("free");
            DriverStatusDto.KillTunnel();
            // GoHome is reached from both the command and the timer callback, so navigation is
            // queued onto the main thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await TkPage.Navigation.PopToRootAsync();
            });
        }


        private void TimerCallbackHandler(object timerState)
        {
            _timeout -= 1;
            if (_timeout > 0)
            {
                return;
            }

            // After zero, every later tick would pass the check again and call GoHome once more.
            _timer.Dispose();
            GoHome();
        }

        public void StopTimer()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _stopTimer = true;
            }
        }
    }
}
