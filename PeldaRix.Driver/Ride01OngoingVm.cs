/*
 * Runs the screen shown while a ride is under way. The constructor reads the stored ride once to
 * fill the bound address, payment text and background colour, then starts a timer that polls the
 * ride service for a client cancellation. The stop command takes the device location, stores it on
 * the ride and ends the ride. It then moves on to outboarding for in-app payment, or to notation
 * otherwise. Both paths share the timer and the _stopTimer flag, and each disposes the timer and
 * sets the flag before it navigates away.
 */
using System;
using Xamarin.Forms;
using Xamarin.Essentials;
using PeldaRix.Services;

namespace PeldaRix.Driver
{
    public class Ride01OngoingVm : BaseVm
    {
        string _rideId;
        TkTimer _timer;
        /// <summary>
        /// Once set, polls already queued on the main thread return before doing anything.
        /// </summary>
        bool _stopTimer;

        #region data
        Color _bgColor = Color.FromHex("0F5E85");
        public Color BgColor { get => _bgColor; set => SetValue(ref _bgColor, value); }

        string _targetAddress = "Destination inconnue";
        public string TargetAddress { get => _targetAddress; set => SetValue(ref _targetAddress, value); }

        /// <summary>
        /// Stays shown when the ride has no payment code, or a code other than ESP, CB or InApp.
        /// </summary>
        string _payMethod = "Ce client n'a pas indiqué son mode de paiement, il vous paiera en Espèces ou CB";
        public string PayMethod { get => _payMethod; set => SetValue(ref _payMethod, value); }

        string _stopRideLabel = "Fin de course\nPaiement";
        public string StopRideLabel { get => _stopRideLabel; set => SetValue(ref _stopRideLabel, value); }
        #endregion

        #region commands
        /// <summary>
        /// A new Command is built on each read of this property. Without a location the ride is not
        /// stopped: location is marked disabled and the loader is closed.
        /// </summary>
        public Command StopRideCmd => new Command(async () => {
            LoaderView.Pop();
            var location = await TkLocation.GetLocation();
            if (location == null)
            {
                DriverStatusDto.SetLocationEnabled(false);
                LoaderView.Dismiss();
                return;
            }
            Device.BeginInvokeOnMainThread(async () => {
                // The ride leaves this screen: its cancellation check stops, or it would show on the next screens too.
                _timer.Dispose();
                _stopTimer = true;
                var ride = TkCtx.Db.Find<RideDto>(_rideId);
                TkCtx.Db.Write(() =>
                {
                    ride.TargetLocation = new LocationDto
                    {
                        Longitude = location.Longitude,
                        Latitude = location.Latitude,
                        Precision = location.Accuracy
                    };
                });

                TkCtx.RideService.DriverStopRide(ride);

                // InApp rides go to outboarding before they are closed. Any other code, empty
                // included, gets an end time, is closed here and goes straight to notation.
                if (ride.PayMethodCode == "InApp")
                {
                    DriverStatusDto.SetTunnel(HailAndRideSteps.RideOutboarding);
                    await TkPage.Navigation.PushAsync(new Ride02Outboarding(_rideId), true);
                } else
                {
                    TkCtx.Db.Write(() =>
                    {
                        ride.DriverEndStatement = DateTimeOffset.Now;
                    });

                    TkCtx.RideService.DriverCloseRide(ride);
                    DriverStatusDto.SetTunnel(HailAndRideSteps.RideNotation);
                    await TkPage.Navigation.PushAsync(new Ride03Notation(_rideId), true);
                }
                LoaderView.Dismiss();
            });
        });

        #endregion

        public Ride01OngoingVm(string rideId) : base()
        {
            _rideId = rideId;
            var ride = TkCtx.Db.Find<RideDto>(rideId);

            if (!string.IsNullOrEmpty(ride.TargetAddress))
                TargetAddress = ride.TargetAddress;

            // Any provider value other than LeTaxi switches the background to red.
            if (ride.Hail.Provider != "LeTaxi")
                BgColor = Color.FromHex("CC0000");

            if (!string.IsNullOrEmpty(ride.PayMethodCode))
            {
                if (ride.PayMethodCode.Equals("ESP"))
                    PayMethod = "Espèces";
                else if (ride.PayMethodCode.Equals("CB"))
                    PayMethod = "CB";
                else if (ride.PayMethodCode.Equals("InApp"))
                    PayMethod = "Mobile";
            }

            // Polling starts as soon as the screen is built and runs until StopRideCmd or a
            // cancellation disposes the timer.
            _timer = new TkTimer(TimerCallbackHandler, null, 0, 1000);
        }

        /// <summary>
        /// Each tick only queues a poll on the main thread and does not wait for earlier polls, so
        /// several requests can be pending at once.
        /// </summary>
        void TimerCallbackHandler(Object timerState)
        {
            if (_stopTimer)
            {
                return;
            }

            Device.BeginInvokeOnMainThread(async () =>
            {
                var onboardData = await TkCtx.RideService.GetOnboardData(_rideId);
                // A slow answer can arrive after another tick (or the stop) has ended the polling.
                if (onboardData == null || _stopTimer)
                {
                    return;
                }

                // Polling ends before the alert is shown, so later ticks cannot raise a second
                // alert. The ride is then marked canceled locally, and the driver is sent to
                // notation.
                if (onboardData.IsCanceled)
                {
                    _timer.Dispose();
                    _stopTimer = true;
                    var ride = TkCtx.Db.Find<RideDto>(_rideId);
                    TkCtx.Db.Write(() => {
                        ride.IsCanceled = true;
                    });

                    await TkPage.DisplayAlert("Annulation", "Le client à annulé la course.", "OK");
                    DriverStatusDto.SetTunnel(HailAndRideSteps.RideNotation);
                    LoaderView.Dismiss();
                    await TkPage.Navigation.PushAsync(new Ride03Notation(_rideId), true);
                }
            });
        }
    }
}
