using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using PeldaRix.Services;
using Xamarin.Forms;

namespace PeldaRix.Driver
{
    /// <summary>
    /// Backs the screen shown after a ride ends. The driver enters the meter amount and a payment
    /// mode and sends them. A once-per-second poll of onboard data then decides whether the ride
    /// was canceled, paid or timed out, and either opens the rating page or swaps the amount
    /// controls for the close-ride button.
    /// </summary>
    public class Ride02OutboardingVm : BaseVm
    {
        Ride02Outboarding _view;
        string _rideId;
        TkTimer _timer;
        /// <summary>
        /// Set together with disposing _timer whenever a final state is reached, so later ticks do
        /// nothing.
        /// </summary>
        bool _stopTimer;

        TkTimer _antiFraudTimer;
        /// <summary>
        /// Counts ticks of the anti-fraud timer, which fires every 1000 ms, so 7200 ticks is about
        /// two hours. A later send creates a new timer but does not reset this count.
        /// </summary>
        int _antiFraudtimeout = 7200;

        public Ride02OutboardingVm(Ride02Outboarding view, string rideId)
        {
            _view = view;
            _rideId = rideId;

            // Due time 0 makes the first poll run at once, then every second until _stopTimer is
            // set.
            _timer = new TkTimer(TimerCallbackHandler, null, 0, 1000);

            var ride = TkCtx.Db.Find<RideDto>(rideId);
            // Only a positive stored amount pre-fills the entry. ToString uses the current
            // culture, so a French device gives "12,5", which the RideAmount setter turns into
            // "12.5".
            if (ride.Amount != null && ride.Amount > 0)
                RideAmount = ride.Amount.ToString();

            // Any provider other than "LeTaxi" switches the page to the red background.
            if (ride.Hail.Provider != "LeTaxi")
            {
                BgColor = Color.FromHex("CC0000");
            }

            // The picker order must match the indices in SelectedPayModeString: 0 is "ESP", 1 is
            // "CB", 2 is "InApp".
            _view.PayModeSelector.Items.Add("Espèces");
            _view.PayModeSelector.Items.Add("Carte Bancaire");
            _view.PayModeSelector.Items.Add("In App");
        }

        #region Properties bindings

        Color _bgColor = Color.FromHex("0F5E85");
        public Color BgColor
        {
            get { return _bgColor; }
            set { SetValue(ref _bgColor, value); }
        }

        string title = "COURSE TERMINÉE";
        public string Title
        {
            get { return title; }
            set { SetValue(ref title, value); }
        }

        string description = "Veuillez entrer le montant affiché au compteur et cliquer valider";
        public string Description
        {
            get { return description; }
            set { SetValue(ref description, value); }
        }

        string descriptionBold = "Sinon cliquez directement sur Clôturer la course\nCes informations ne seront jamais communiquées";
        public string DescriptionBold
        {
            get { return descriptionBold; }
            set { SetValue(ref descriptionBold, value); }
        }

        /// <summary>
        /// Index 2 preselects "In App".
        /// </summary>
        public int selectedPayModeIndex = 2;
        /// <summary>
        /// Gives the code stored in PayMethodCode. Any index outside 0 to 2, such as -1 when the
        /// picker has nothing selected, falls back to "ESP".
        /// </summary>
        public string SelectedPayModeString
        {
            get
            {
                switch (SelectedPayModeIndex)
                {
                    case 0:
                        return "ESP";
                    case 1:
                        return "CB";
                    case 2:
                        return "InApp";
                    default:
                        return "ESP";
                }
            }
        }

        public int SelectedPayModeIndex
        {
            get { return selectedPayModeIndex; }
            set { SetValue(ref selectedPayModeIndex, value); }
        }

        public bool selectedPayModeEnabled;
        public bool SelectedPayModeEnabled
        {
            get { return selectedPayModeEnabled; }
            set { SetValue(ref selectedPayModeEnabled, value); }
        }

        string _rideAmount;
        public string RideAmount
        {
            get { return _rideAmount; }
            set
            {
                // Text ending in a separator is not stored. Typing "12," therefore keeps "12"
                // until a digit follows, and "12,5" then arrives as a whole.
                if (value.EndsWith(",") || value.EndsWith("."))
                    return;

                // Normalises to a dot so the invariant-culture parses here and in
                // SendRideAmountCmd read "12,5" as 12.5.
                value = value.Replace(",", ".");

                SetValue(ref _rideAmount, value);

                var nums = new System.Collections.Generic.List<string>
                {
                    "0","1","2","3","4","5","6","7","8","9",".",","
                };

                bool containNum = false;
                foreach (var num in nums)
                {
                    if (value.EndsWith(num))
                        containNum = true;
                }

                // A trailing character that is not a digit or separator is removed by re-entering
                // the setter, so "12a" becomes "12". This outer call then goes on with "12a",
                // which fails to parse and changes nothing more.
                if (!containNum && value.Length > 0)
                {
                    RideAmount = value.Substring(0, value.Length - 1);
                }

                double parsedAmount;
                // The parsed value is clamped to 1 through 1000. For example, "1500" becomes
                // "1000", and "0.5" or "0" becomes "1", each through a recursive set.
                if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out parsedAmount))
                {
                    if (parsedAmount > 1000)
                    {
                        RideAmount = "1000";
                        return;
                    }

                    if (parsedAmount < 1)
                    {
                        RideAmount = "1";
                        return;
                    }
                }

            }
        }

        bool _rideAmountentryEnabled = true;
        public bool RideAmountEntryEnabled
        {
            get { return _rideAmountentryEnabled; }
            set { SetValue(ref _rideAmountentryEnabled, value); }
        }

        string _rideAmountLabel = "Envoyer\nle paiement";
        public string RideAmountLabel
        {
            get { return _rideAmountLabel; }
            set { SetValue(ref _rideAmountLabel, value); }
        }

        bool _rideAmountVisibility = true;
        public bool RideAmountVisibility
        {
            get { return _rideAmountVisibility; }
            set { SetValue(ref _rideAmountVisibility, value); }
        }

        /// <summary>
        /// Blocks a second send while one is in progress. It is a field, so it still holds across
        /// the new Command the getter builds on each read.
        /// </summary>
        bool _isSendingAmount;
        public Command SendRideAmountCmd
        {
            get
            {
                return new Command(async () =>
                {
                    if (_isSendingAmount == true)
                        return;

                    // After a successful send the same button means "edit". A press then unlocks
                    // the entry and restores the send label without sending.
                    if (RideAmountEntryEnabled == false)
                    {
                        RideAmountEntryEnabled = true;
                        RideAmountLabel = "Envoyer\nle paiement";
                        return;
                    }

                    _isSendingAmount = true;
                    // Every early return below clears _isSendingAmount and dismisses this loader
                    // again.
                    LoaderView.Pop();

                    if (string.IsNullOrEmpty(RideAmount))
                    {
                        await TkPage.DisplayAlert("Erreur", "Merci de bien vouloir entrer le montant de votre course.", "OK");
                        _isSendingAmount = false;
                        LoaderView.Dismiss();
                        return;
                    }

                    if(!Double.TryParse(RideAmount, NumberStyles.Any, CultureInfo.InvariantCulture, out var rideAmount))
                    {
                        await TkPage.DisplayAlert("Erreur", "Le montant saisi est invalide.", "OK");
                        _isSendingAmount = false;
                        LoaderView.Dismiss();
                        return;
                    }

                    // The entry is locked and the button relabelled before the write and the
                    // network call.
                    RideAmountEntryEnabled = false;
                    RideAmountLabel = "Modifier\nle montant";

                    var ride = TkCtx.Db.Find<RideDto>(_rideId);

                    // Amount and pay mode are written inside Db.Write and then passed to
                    // DriverProcessRidePayment.
                    TkCtx.Db.Write(() =>
                    {
                        ride.Amount = rideAmount;
                        ride.PayMethodCode = SelectedPayModeString;
                    });

                    await TkCtx.RideService.DriverProcessRidePayment(ride);

                    // Each send replaces the anti-fraud timer. Its first tick comes after one
                    // second.
                    _antiFraudTimer?.Dispose();
                    _antiFraudTimer = new TkTimer(AntiFraudTimerCallbackHandler, null, 1000, 1000);

                    _isSendingAmount = false;
                    LoaderView.Dismiss();
                });
            }
        }


        string _closeRideLabel = "Clôturer\nla course";
        public string CloseRideLabel
        {
            get { return _closeRideLabel; }
            set { SetValue(ref _closeRideLabel, value); }
        }

        bool _closeRideVisibility;
        public bool CloseRideVisibility
        {
            get { return _closeRideVisibility; }
            set { SetValue(ref _closeRideVisibility, value); }
        }

        public Command CloseRideCmd
        {
            get
            {
                return new Command(async () =>
                {
                    LoaderView.Pop();
                    // The ride is closed: the anti-fraud return to root no longer applies.
                    _antiFraudTimer?.Dispose();

                    var ride = TkCtx.Db.Find<RideDto>(_rideId);

                    TkCtx.Db.Write(() =>
                    {
                        // The end time is stamped locally before DriverCloseRide is called with
                        // the ride.
                        ride.DriverEndStatement = DateTimeOffset.Now;
                    });

                    TkCtx.RideService.DriverCloseRide(ride);
                    // The tunnel step is set to RideNotation before navigating, so the stored step
                    // already points to rating.
                    DriverStatusDto.SetTunnel(HailAndRideSteps.RideNotation);

                    // Navigation is posted to the main thread.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await TkPage.Navigation.PushAsync(new Ride03Notation(_rideId), true);
                    });
                });
            }
        }
        #endregion

        /// <summary>
        /// Runs once a second after an amount is sent. When the count reaches zero it stops itself
        /// and pops to the root page.
        /// </summary>
        private void AntiFraudTimerCallbackHandler(object timerState)
        {
            _antiFraudtimeout--;
            if (_antiFraudtimeout <= 0)
            {
                _antiFraudTimer.Dispose();
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await TkPage.Navigation.PopToRootAsync(true);
                });
            }
        }

        private void TimerCallbackHandler(object timerState)
        {
            // The flag stops any work once a final state has been reached, including a tick
            // queued before the timer was disposed.
            if (_stopTimer)
                return;

            // Each tick runs its network call and UI updates on the main thread. A call slower
            // than one second lets several ticks be pending at once.
            Device.BeginInvokeOnMainThread(async () =>
           {
               var updatedRide = await TkCtx.RideService.GetOnboardData(_rideId);

               // A null result skips this tick. The next tick retries. A slow answer that arrives
               // after another tick has ended the polling is dropped.
               if (updatedRide == null || _stopTimer)
                   return;

               // Cancellation stops both timers, marks the ride canceled locally, tells the
               // driver, and sends them to rating through the same tunnel step as closing.
               if (updatedRide.IsCanceled)
               {
                   _timer.Dispose();
                   _stopTimer = true;
                   _antiFraudTimer?.Dispose();

                   var ride = TkCtx.Db.Find<RideDto>(_rideId);

                   TkCtx.Db.Write(() =>
                   {
                       ride.IsCanceled = true;
                   });

                   await TkPage.DisplayAlert("Annulation", "Le client à annulé la course.", "OK");

                   DriverStatusDto.SetTunnel(HailAndRideSteps.RideNotation);
                   LoaderView.Dismiss();
                   await TkPage.Navigation.PushAsync(new Ride03Notation(_rideId), true);
                   return;
               }

               // A validated payment stops polling, stores the tip and shows the close button in
               // place of the amount controls.
               if (updatedRide.PaymentIsValidated)
               {
                   _timer.Dispose();
                   _stopTimer = true;

                   var ride = TkCtx.Db.Find<RideDto>(_rideId);

                   TkCtx.Db.Write(() =>
                   {
                       ride.Tip = updatedRide.Tip;
                   });

                   // Both operands are nullable, so a null Amount or Tip gives a null total. For
                   // example, 20 plus 2 gives 22, and the message shows a net of 21.1 after
                   // subtracting 0.9.
                   double? totalAmount = updatedRide.Amount + updatedRide.Tip;

                   await TkPage.DisplayAlert("Vous avez reçu un paiement", $"Vous avez reçu un paiement de {totalAmount} € pour votre course Solvavan. (soit un montant net de {totalAmount - 0.9} €)", "OK");

                   RideAmountVisibility = false;
                   CloseRideVisibility = true;
                   LoaderView.Dismiss();
                   return;
               }

               var driverStatus = DriverStatusDto.GetDbStatus();
               // Time since HailOrRideDateSet in the stored driver status.
               var timeSpan = DateTimeOffset.Now - driverStatus.HailOrRideDateSet.Value;

               // With no payment and no cancellation, polling ends two hours after that date and
               // the driver can close the ride. For example, a date set at 10:00 ends polling on
               // the first tick at or after 12:00.
               if (timeSpan.TotalHours >= 2)
               {
                   _timer.Dispose();
                   _stopTimer = true;

                   RideAmountVisibility = false;
                   CloseRideVisibility = true;
                   LoaderView.Dismiss();
               }
           });
        }
    }
}
