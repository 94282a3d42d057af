using System;
using PeldaRix.Services;
using Xamarin.Forms;

namespace PeldaRix.Driver
{
    /// <summary>
    /// View model for the driver's ride-rating screen, which fills the view's reason picker,
    /// exposes bindable texts and colours, and saves and sends the driver's rating of a ride when
    /// the command runs.
    /// </summary>
    public class Ride03NotationVm : BaseVm
    {
        private Ride03Notation _view;
        private string _rideId;
        private int _rideRate;

        private Color _bgColor = Color.FromHex("0F5E85");
        public int selectedRateReasonIndex;
        private string rateComment;

        public Ride03NotationVm(Ride03Notation view, string rideId)
        {
            _view = view;
            _rideId = rideId;

            // The constructor expects a ride with this id, carrying a Hail, to exist in the local
            // store.
            RideDto ride = TkCtx.Db.Find<RideDto>(rideId);

            // Any provider other than "LeTaxi" switches the background from the default 0F5E85
            // blue to CC0000 red.
            if ( ride.Hail.Provider != "LeTaxi" )
            {
                BgColor = Color.FromHex("CC0000");
            }

            // The order of these items matters: a picker position becomes SelectedRateReasonIndex,
            // which SelectedRateReasonString turns into a reason code.
            _view.RateReasonSelector.Items.Add("Rien à signaler");
            _view.RateReasonSelector.Items.Add("Client absent");
            _view.RateReasonSelector.Items.Add("Problème avec le paiement");
            _view.RateReasonSelector.Items.Add("Client incorrect");
            _view.RateReasonSelector.Items.Add("Propreté");
            _view.RateReasonSelector.Items.Add("Client en retard");
        }

        public Color BgColor
        {
            get
            {
                return _bgColor;
            }
            set
            {
                SetValue(ref _bgColor, value);
            }
        }

        private string title = "DONNEZ NOUS VOTRE AVIS";
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                SetValue(ref title, value);
            }
        }

        private string description = "Un problème avec le client ?\nDites le nous !\n\nAutrement cliquez directement sur valider";
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                SetValue(ref description, value);
            }
        }

        public string SelectedRateReasonString
        {
            get
            {
                // Maps the picker position to a code; for example, index 2 ("Problème avec le
                // paiement") gives "Payment". Index 0 and any value outside 1 to 5, such as -1,
                // give "NTR".
                switch (SelectedRateReasonIndex)
                {
                    case 1: return "KO";
                    case 2: return "Payment";
                    case 3: return "Courtesy";
                    case 4: return "Cleanliness";
                    case 5: return "Late";
                    default: return "NTR";
                }
            }
        }
        public int SelectedRateReasonIndex
        {
            get => selectedRateReasonIndex;
            set => SetValue(ref selectedRateReasonIndex, value);
        }

        public string RateComment
        {
            get => rateComment;
            set => SetValue(ref rateComment, value);
        }

        public Command RateBtnCmd
        {
            // Each read of the property builds a new Command.
            get { return new Command(() => {
                    LoaderView.Pop();

                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The ride is looked up again by its stored id, and its Rate is replaced
                    // inside a Db.Write call.
                    RideDto ride = TkCtx.Db.Find<RideDto>(_rideId);
                    TkCtx.Db.Write(() =>
                    {
                            ride.Rate = new RideRateDto
                            {
                                Rate = this._rideRate,
                                Reason = this.SelectedRateReasonString,
                                Comment = this.RateComment,
                            };
                    });

                    // Sends the same rate object that was just stored on the ride.
                    TkCtx.RideService.DriverRateRide(_rideId, ride.Rate);

                    // The driver's status is set to "free" and the tunnel is killed before the
                    // loader is dismissed and the stack is popped back to the root page.
                    DriverStatusDto.SetStatus("free");
                    DriverStatusDto.KillTunnel();
                    LoaderView.Dismiss();
                    await TkPage.Navigation.PopToRootAsync(true);
                });
                });
            }
        }
    }
}
