/*
 * Polls the hail service while the driver waits for the passenger to confirm, and gives up after
 * 30 ticks. Each tick lowers _timeout on the main thread and, when that does not reach zero,
 * fetches the hail. The first final status found stores the hail locally, sets the tunnel step and
 * pushes the incoming, canceled or timeout page. The shared _stopTimer flag makes later ticks and
 * slow fetches do nothing once an outcome has been handled.
 */
using System;
using Xamarin.Forms;
using PeldaRix.Services;
using Color = Xamarin.Forms.Color;

namespace PeldaRix.Driver
{
    public class Hail02CustomerConfirmVm : BaseVm
    {
        private string _hailId;
        private TkTimer _timer;
        private bool _stopTimer;
        private int _timeout = 30;
        private Color _bgColor = Color.FromHex("0F5E85");

        public Hail02CustomerConfirmVm(string hailId)
        {
            _hailId = hailId;
            // The hail is read from the local Db, where the accept step stored it.
            var hail = TkCtx.Db.Find<HailDto>(_hailId);
            if (hail.Provider != "LeTaxi")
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

        private void TimerCallbackHandler(object timerState)
        {
            if (_stopTimer)
            {
                return;
            }
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (_stopTimer)
                {
                    return;
                }
                _timeout--;

                // Example: starting at 30, the 30th tick reaches 0 before any fetch, so on that
                // tick the timeout page wins over a passenger answer.
                if (_timeout == 0)
                {
                    _timer.Dispose();
                    _stopTimer = true;
                    await PopDriverHailTimeout();
                    return;
                }

                var hail = await TkCtx.HailService.GetHail(_hailId);

                // A null hail or any status other than the three final ones means the passenger
                // hasn't answered yet, so polling goes on. A slow fetch can end after another tick
                // has already handled the answer: it then does nothing.
                if (_stopTimer || hail == null || hail.Status != "accepted_by_customer" &&
                    hail.Status != "declined_by_customer" && hail.Status != "timeout_customer")
                {
                    return;
                }
                _timer.Dispose();
                _stopTimer = true;

                // The latest status is stored before navigating, so pages that look the hail up by
                // id see it.
                TkCtx.Db.Write(() => TkCtx.Db.Add(hail, true));

                if (hail.Status == "accepted_by_customer")
                {
                    DriverStatusDto.SetTunnel(HailAndRideSteps.HailIncoming);
                    await TkPage.Navigation.PushAsync(new Hail03Incoming(_hailId));
                }
                else if (hail.Status == "declined_by_customer")
                {
                    DriverStatusDto.SetTunnel(HailAndRideSteps.HailTravellerCanceled);
                    // The flag passed on is true for any provider other than "LeTaxi", the same
                    // test that picks the red background.
                    await TkPage.Navigation.PushAsync(new Hail03TravellerCanceled(hail.Provider != "LeTaxi"));
                }
                else if (hail.Status == "timeout_customer")
                {
                    await PopDriverHailTimeout();
                }
            });
        }

        private async System.Threading.Tasks.Task PopDriverHailTimeout()
        {
            // The provider comes from the local copy, so no fetch is needed when the countdown ran
            // out.
            var hail = TkCtx.Db.Find<HailDto>(_hailId);
            DriverStatusDto.SetTunnel(HailAndRideSteps.HailTravellerTimeout);
            await TkPage.Navigation.PushAsync(new Hail03TravellerTimeout(hail.Provider != "LeTaxi"));
        }

        public void StopTimer()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                // The flag is set only when a timer was created.
                _stopTimer = true;
            }
        }
    }
}
