/*
 * View model for the driver's screen once a hail is confirmed. The constructor reads the hail from
 * the local database, picks the banner style from its provider, and starts a timer that polls the
 * hail service every three seconds. Commands let the driver call the customer, declare them on
 * board, or report a problem. The two commands that leave the screen dispose the timer and set
 * _stopTimer. If a poll finds the customer raised an incident, the tunnel step is stored and the
 * cancellation page is pushed.
 */
using System;
using Plugin.Messaging;
using PeldaRix.Services;
using Xamarin.Forms;

namespace PeldaRix.Driver
{
    public class Hail03IncomingVm : BaseVm
    {
        private string _hailId;
        private string _customerPhoneNumber;
        /// <summary>
        /// Set wherever the timer is disposed. It is checked both before and after the awaited
        /// fetch, because a tick may already be queued or in flight when polling stops.
        /// </summary>
        private bool _stopTimer;
        private TkTimer _timer;
        /// <summary>
        /// The defaults here and in the description fields describe the "LeTaxi" case; the
        /// constructor overrides them for any other provider.
        /// </summary>
        private Color _bgColor = Color.FromHex("0F5E85");
        private string title = "COURSE CONFIRMÉE";
        private string description = "Course Open Data Le.Taxi\nvous n'êtes pas autorisé à facturer de frais d'approche pour ce service";
        private FontAttributes _descriptionFontAttributes;
        private double _descriptionFontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
        private string takeOffAddress;
        private string declareOnBoardLabel = "Déclarer le\nclient à bord";
        private string declareProblemLabel = "Annuler\ncourse\n-\nSignaler\nclient";

        public Hail03IncomingVm(string hailId)
        {
            _hailId = hailId;
            var hail = TkCtx.Db.Find<HailDto>(_hailId);
            // Any provider string other than "LeTaxi", null included, gets the red banner and bold
            // medium-size text saying approach billing is allowed.
            if (hail.Provider != "LeTaxi")
            {
                BgColor = Color.FromHex("CC0000");
                Description = "FACTURATION DE L'APPROCHE AUTORISEE";
                DescriptionFontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                DescriptionFontAttributes = FontAttributes.Bold;
            }

            _customerPhoneNumber = hail.TravellerPhone;
            TakeOffAddress = hail.TakeOffAddress.ToOneLine();
            // The first tick comes after 3000 ms, then one every 3000 ms; no state object is
            // passed to the callback.
            _timer = new TkTimer(TimerCallbackHandler, null, 3000, 3000);
        }

        public Color BgColor
        {
            get => _bgColor;
            set => SetValue(ref _bgColor, value);
        }
        
        public string Title
        {
            get => title;
            set => SetValue(ref title, value);
        }

        public string Description
        {
            get => description;
            set => SetValue(ref description, value);
        }

        public double DescriptionFontSize
        {
            get => _descriptionFontSize;
            set => SetValue(ref _descriptionFontSize, value);
        }

        public FontAttributes DescriptionFontAttributes
        {
            get => _descriptionFontAttributes;
            set => SetValue(ref _descriptionFontAttributes, value);
        }

        public string TakeOffAddress
        {
            get => takeOffAddress;
            set => SetValue(ref takeOffAddress, value);
        }

        public Command CallCustomerCmd => new Command(()=> 
        {
            // Without a number the driver only sees an alert and no dialing is attempted.
            if (string.IsNullOrEmpty(_customerPhoneNumber))
            {
                TkPage.DisplayAlert("", "Le client n'a pas renseigné de numéro de téléphone.", "OK");
                return;
            }            
            var phoneDialer = CrossMessaging.Current.PhoneDialer;
            // If the device cannot place calls, the command does nothing and shows no message.
            if (phoneDialer.CanMakePhoneCall)
            {
                phoneDialer.MakePhoneCall(_customerPhoneNumber);
            }
        });

        public string DeclareOnBoardLabel
        {
            get => declareOnBoardLabel;
            set => SetValue(ref declareOnBoardLabel,value);
        }

        public Command DeclareOnBoardCmd =>
            new Command(async () =>
            {
                // Polling stops before the awaited server call, so a tick cannot push the
                // cancellation page while the declaration is pending.
                _timer.Dispose();
                _stopTimer = true;

                LoaderView.Pop();
                var rideId = await TkCtx.HailService.DeclareCustomerOnBoard(_hailId);
                // Without a ride the driver stays here and may declare again.
                if (rideId == null)
                {
                    LoaderView.Dismiss();
                    return;
                }
                // The ongoing-ride step and ride id are stored before navigating, so the stored
                // step already matches the next page.
                DriverStatusDto.SetTunnel(HailAndRideSteps.RideOngoing, rideId);
                await TkPage.Navigation.PushAsync(new Ride01Ongoing(rideId));
            });

        public string DeclareProblemLabel
        {
            get => declareProblemLabel;
            set => SetValue(ref declareProblemLabel,value);
        }

        public Command DeclareProblemCmd =>
            new Command(async ()=>
            {
                _timer.Dispose();
                _stopTimer = true;
                await TkPage.Navigation.PushAsync(new Hail04TravellerProblem(_hailId));
            });

        private void TimerCallbackHandler(object timerState)
        {
            if (_stopTimer) { return; }

            // The poll runs on the main thread, so the navigation and tunnel update below happen
            // on the UI thread; a null hail is skipped and the next tick retries, and a slow
            // answer that arrives once the polling has stopped is dropped.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var hail = await TkCtx.HailService.GetHail(_hailId);
                if (hail == null || _stopTimer) return;
                // The status string is compared with the enum member's name, so it must match
                // exactly, "incident_customer".
                if (hail.Status == nameof(HailDto.HailStatuses.incident_customer))
                {
                    _timer.Dispose();
                    _stopTimer = true;

                    // The tunnel is updated right away; only the navigation is queued to the main
                    // thread.
                    DriverStatusDto.SetTunnel(HailAndRideSteps.HailTravellerCanceled);
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // The flag is true for non-"LeTaxi" providers, the same test that chose
                        // the red banner in the constructor.
                        await TkPage.Navigation.PushAsync(new Hail03TravellerCanceled(hail.Provider != "LeTaxi"));
                    });
                }
            });
        }
    }
}
