/*
 * Counts down the driver's window for answering an incoming hail and sends the driver's accept or
 * decline to the hail service. The constructor reads the stored hail and cuts the 30-second count
 * by the seconds already spent getting it. When the hail is missing or that delay is over 30, it
 * times out at once. Timer ticks lower HailResponseTimeout on the main thread until it reaches
 * zero and OnTimeout runs. Both commands go through SetDriverResponse, which sets the shared
 * _stopTimer flag first, so later ticks and OnTimeout do nothing.
 */
using System;
using PeldaRix.Services;
using Xamarin.Forms;
using Page = Xamarin.Forms.Page;

namespace PeldaRix.Driver
{
    public class Hail01ReceivedVm : BaseVm
    {
        private string _hailId;
        private TkTimer _timer;
        private bool _stopTimer;
        private Color _bgColor = Color.FromHex("0F5E85");
        private int hailResponseTimeout = 30;
        private string customerDistance;
        private bool approachChargeAuthorized;

        public Hail01ReceivedVm(string hailId)
        {
            _hailId = hailId;
            var hail = TkCtx.Db.Find<NewHailDriverDataDto>(hailId);

            // Example: SecondsToRetrieveResponse of 12 leaves 18 seconds on the countdown, while
            // 31 ends the hail here and no timer is created.
            if (hail == null || hail.SecondsToRetrieveResponse > 30)
            {
                OnTimeout();
                return;
            }

            HailResponseTimeout -= hail.SecondsToRetrieveResponse;
            CustomerDistance = hail.CrowflyDistance;

            // Any provider other than "LeTaxi" turns on the approach-charge flag and swaps the
            // default blue background for red.
            if (hail.Provider != "LeTaxi")
            {
                ApproachChargeAuthorized = true;
                BgColor = Color.FromHex("CC0000");
            }

            _timer = new TkTimer(TimerCallbackHandler, null, 1000, 1000);
        }

        public Color BgColor
        {
            get => _bgColor;
            set => SetValue(ref _bgColor, value);
        }

		public int HailResponseTimeout
        {
			get => hailResponseTimeout;
			set => SetValue(ref hailResponseTimeout, value);
		}

        public string CustomerDistance
        {
			get => customerDistance;
			set => SetValue(ref customerDistance, value);
		}

        public bool ApproachChargeAuthorized
        {
			get => approachChargeAuthorized;
			set => SetValue(ref approachChargeAuthorized, value);
		}

        /// <summary>
        /// A new Command is built on each read. Hail02CustomerConfirmVm finds the hail in the local
        /// Db by id, so the fetched hail is stored before the push.
        /// </summary>
        public Command AcceptHailCmd => new Command(async () =>
        {
            SetDriverResponse("AcceptedTaxi");
            var hail = await TkCtx.HailService.GetHail(_hailId);
            TkCtx.Db.Write(() => TkCtx.Db.Add(hail, true));
            DriverStatusDto.SetTunnel(HailAndRideSteps.HailCustomerConfirm);
            await TkPage.Navigation.PushAsync(new Hail02CustomerConfirm(_hailId));
        });

        public Command RejectHailCmd => new Command(async () =>
        {
            SetDriverResponse("DeclinedTaxi");
            DriverStatusDto.KillTunnel();
            // Declining blocks the driver with the same 15-value occupied period as a timeout.
            TkCtx.DriverService.StartOccupiedPeriod(15);

            await TkPage.Navigation.PopToRootAsync();
        });

        private void SetDriverResponse(string response)
        {
            // Stopping first means a tick already queued on the main thread sees _stopTimer and
            // cannot also run OnTimeout after the driver has answered.
            StopTimer();

            if (response == "AcceptedTaxi")
            {
                DriverStatusDto.SetStatus("oncoming");
            }
            else if (response == "DeclinedTaxi")
            {
                DriverStatusDto.SetStatus("occupied");
            }

            // Any response string other than the two above changes no status but is still sent.
            TkCtx.HailService.DriverResponse(new HailResponseDto
            {
                HailId = _hailId,
                HailResponseCode = response
            });
        }

        private void TimerCallbackHandler(object timerState)
        {
            var status = DriverStatusDto.GetDbStatus();

            // If the stored flow has already moved on to one of these steps, this countdown no
            // longer applies and the timer is stopped.
            if (status.HailOrRideStep == HailAndRideSteps.HailIncoming.ToString()
                || status.HailOrRideStep == HailAndRideSteps.RideOngoing.ToString()
                || status.HailOrRideStep == HailAndRideSteps.HailTravellerCanceled.ToString()
                || status.HailOrRideStep == HailAndRideSteps.RideOutboarding.ToString()
                || status.HailOrRideStep == HailAndRideSteps.RideNotation.ToString())
            {
                StopTimer();
                return;
            }

            if (_stopTimer)
            {
                return;
            }

            // Each tick takes one second off the countdown, and it reaches zero after the
            // remaining seconds. The countdown is on screen, so it is counted on the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Checked again because the flag can be set between posting this action and
                // running it.
                if (_stopTimer)
                {
                    return;
                }

                HailResponseTimeout--;

                // Example: at 1 the decrement gives 0, which fails this test and calls OnTimeout.
                if (HailResponseTimeout > 0)
                {
                    return;
                }

                OnTimeout();
            });
        }

        private void OnTimeout()
        {
            // The guard lets the timeout steps run at most once after the timer has been stopped.
            if (_stopTimer)
            {
                return;
            }

            StopTimer();

            DriverStatusDto.SetStatus("occupied");
            TkCtx.DriverService.StartOccupiedPeriod(15);
            DriverStatusDto.KillTunnel();

            // Navigation is posted to the main thread, because OnTimeout is also reached from the
            // constructor.
            Device.BeginInvokeOnMainThread(async () => await TkPage.Navigation.PopToRootAsync());
        }

        public void StopTimer()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                // The flag is set only when a timer exists, so a model that timed out in its
                // constructor keeps it false.
                _stopTimer = true;
            }
        }
    }
}
