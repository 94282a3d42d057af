/*
 * Counts down from 30, one step per callback of a timer created with 1000 ms arguments, then sets
 * the driver status to free, calls KillTunnel and pops to the root page. The GoHome command takes
 * the same path early, and StopTimer disposes the timer and sets a flag that blocks both.
 * Constructing with the authorized flag turns the background red.
 */
using System;

using PeldaRix.Services;
using Xamarin.Essentials;
using Xamarin.Forms;


namespace PeldaRix.Driver
{
    public class Hail03TravellerTimeoutVm: BaseVm
    {
        private TkTimer _timer;
        private bool _stopTimer;
        /// <summary>
        /// The 30th callback brings this to 0, disposes the timer and calls GoHome.
        /// </summary>
        private int _timeout = 30;

        private Color _bgColor = Color.FromHex("0F5E85");

        public Hail03TravellerTimeoutVm(bool approachChargeAuthorized = false)
        {
            if (approachChargeAuthorized)
            {
               BgColor = Color.FromHex("CC0000");
            }

            _timer = new TkTimer(TimerCallbackHandler, null, 1000, 1000);
        }

        public Color BgColor
        {
            get => _bgColor;
            set => SetValue(ref _bgColor, value);
        }

        public Command GoHomeCmd =>
            new Command(() => { GoHome(); });

        private void GoHome()
        {
            // After StopTimer, a late timer callback or command press does nothing.
            if (_stopTimer) return;

            DriverStatusDto.SetStatus("free");
            DriverStatusDto.KillTunnel();

            // Navigation is posted to the main thread because GoHome is reached from the timer
            // callback as well as from the command.
            Device.BeginInvokeOnMainThread(
                async () =>
                {
                    await TkPage.Navigation.PopToRootAsync();
                });
        }

        private void TimerCallbackHandler(object timerState)
        {
            _timeout--;
            if (_timeout > 0) return;
            _timer.Dispose();

            GoHome();
        }

        public void StopTimer()
        {
            if (_timer == null) return;
            _timer.Dispose();
            _stopTimer = true;
        }
    }
}
