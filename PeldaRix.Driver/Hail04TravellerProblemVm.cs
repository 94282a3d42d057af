/*
 * Backs the driver screen for cancelling a hail and reporting the traveller. The constructor picks
 * the background colour from the hail's provider and fills the view's reason picker. The picker
 * index is turned into a reason code, and the cancel command sends that code with the comment,
 * then closes the tunnel and returns to the root page.
 */
using System;
using PeldaRix.Services;
using Xamarin.Forms;

namespace PeldaRix.Driver
{
    public class Hail04TravellerProblemVm : BaseVm
    {
        readonly Hail04TravellerProblem _view;
        readonly string _hailId;
        /// <summary>
        /// Never reassigned, so every cancellation reports a rate of 0.
        /// </summary>
        readonly int _hailRate = 0;

        public Hail04TravellerProblemVm(Hail04TravellerProblem view, string hailId)
        {
			// Looks the hail up in the local database by id; any provider other than "LeTaxi"
			// replaces the default background colour.
			if (TkCtx.Db.Find<HailDto>(hailId).Provider != "LeTaxi")
			{
				BgColor = Color.FromHex("CC0000");
			}

            _view = view;
            _hailId = hailId;

            // The order of these entries must match the index mapping in SelectedRateReasonString,
            // e.g. the second entry, index 1, is sent as "no_show".
            _view.RateReasonSelector.Items.Add("Trop loin / trop de trafic");
            _view.RateReasonSelector.Items.Add("Client absent");
            _view.RateReasonSelector.Items.Add("Addresse inconnue");
            _view.RateReasonSelector.Items.Add("Panne mécanique");
            _view.RateReasonSelector.Items.Add("Véhicule de ramassage des déchets");
        }

        Color _bgColor = Color.FromHex("0F5E85");
        public Color BgColor
        {
            get => _bgColor;
            set => SetValue(ref _bgColor, value);
        }

        string title = "ANULER LA COURSE / SIGNALER LE CLIENT";
        public string Title
        {
            get => title;
            set => SetValue(ref title, value);
        }

        string description = "Un problème avec le client ?\nDites le nous !";
        public string Description
        {
            get => description;
            set => SetValue(ref description, value);
        }

        /// <summary>
        /// A new Command is built on each read. The cancellation is sent first, then the tunnel is
        /// closed, the loader dismissed and the navigation stack popped to its root page.
        /// </summary>
        public Command CancelHailCmd => new Command(async () =>
        {
			LoaderView.Pop();
			TkCtx.HailService.DriverCancelHail(
                _hailId,
                new RideRateDto { Rate = _hailRate, Reason = SelectedRateReasonString, Comment = RateComment }
			);
			DriverStatusDto.KillTunnel();
			LoaderView.Dismiss();
            await TkPage.Navigation.PopToRootAsync();
        });

        public string SelectedRateReasonString
        {
            get
            {
                switch (SelectedRateReasonIndex)
                {
                    case 0:
                        return "traffic";
                    case 1:
                        return "no_show";
                    case 2:
                        return "address";
                    case 3:
                        return "breakdown";
                    case 4:
                        return "garbage_truck";
                }

                // Any index outside 0 to 4, such as -1 when the picker has no selection, falls
                // back to "traffic".
                return "traffic";
            }
        }

        public int selectedRateReasonIndex = 0;
        public int SelectedRateReasonIndex
        {
            get => selectedRateReasonIndex;
            set => SetValue(ref selectedRateReasonIndex, value);
        }

        string rateComment = null;
        public string RateComment
        {
            get => rateComment;
            set => SetValue(ref rateComment, value);
        }

        string cancelHailLabel = "Annuler\nla course";
        public string CancelHailLabel
        {
            get => cancelHailLabel;
            set => SetValue(ref cancelHailLabel, value);
        }
    }
}
