/*
 * Defines the analytics event and parameter names for the ride and registration funnel, and a
 * tracking service in which every method is an empty virtual hook. A derived class overrides the
 * hooks and sends the protected tags. On this base, calling any tracking method records nothing.
 */
namespace PeldaRix.Services
{
    public class BaseTrackingService: BaseService, ITrackingService
    {
        #region Events Tags
        /// <summary>
        /// Event names are protected, so only derived tracking services read them. Each one ends in
        /// _evt, while the parameter names below do not.
        /// </summary>
        protected const string TkTrackEvtRegisterCreditCard = "solvavan_register_cb_evt";

        protected const string TkTrackEvtRideEstimate = "solvavan_ride_estimate_evt";
        protected const string TkTrackEvtRideEstimationValidated = "solvavan_ride_estimation_validated_evt";
        protected const string TkTrackEvtRideOrder = "solvavan_ride_order_evt";
        protected const string TkTrackEvtRideNoTaxi = "solvavan_ride_no_taxi_evt";
        protected const string TkTrackEvtRideConfirmed = "solvavan_ride_confirmed_evt";
        protected const string TkTrackEvtRideTaxiApproach = "solvavan_ride_taxi_approach_evt";
        protected const string TkTrackEvtRideCanceled = "solvavan_ride_canceled_evt";
        protected const string TkTrackEvtRideOnBoard = "solvavan_ride_on_board_evt";
        protected const string TkTrackEvtRidePlayGame = "solvavan_ride_play_game_evt";
        protected const string TkTrackEvtRidePayment = "solvavan_ride_payment_evt";
        protected const string TkTrackEvtRideRate = "solvavan_ride_rate_evt";
        #endregion

        #region Parameters Tags
        /// <summary>
        /// These are parameter keys attached to events, such as the estimated cost and duration
        /// that Estimate receives.
        /// </summary>
        protected const string TkTrackParamRideEstimatedCost = "solvavan_ride_estimated_cost";
        protected const string TkTrackParamRideEstimatedDuration = "solvavan_ride_estimated_duration";
        protected const string TkTrackParamRidePayMethod = "solvavan_ride_payment_method";
        protected const string TkTrackParamRideFinalCost = "solvavan_ride_final_cost";
        protected const string TkTrackParamRideRate = "solvavan_ride_rate";
        #endregion

        #region Solvavan Currents Pages
        /// <summary>
        /// These public page identifiers are what callers pass to Registration to mark which login
        /// step finished: phone entry, then phone validation, then user data.
        /// </summary>
        public const string LoginPage01Completed = "LoginPage-Phone";
        public const string LoginPage02Completed = "LoginPage-PhoneValidation";
        public const string LoginPage03Completed = "LoginPage-UserData";
        #endregion

        #region TrackingService
        /// <summary>
        /// Expects one of the LoginPage constants above; the base ignores it.
        /// </summary>
        public virtual void Registration(string completedPage) { }
        // page 3 post data
        public virtual void RegisterCreditCard() { }

        // taxi box
        public virtual void Estimate(int duration, decimal cost) { }
        public virtual void EstimationValidated() { }

        public virtual void PaymentChoice(string method) { }

        public virtual void NoTaxi() { }
        public virtual void RideConfirmed() { }
        public virtual void Approach() { }
        public virtual void Onboard() { }
        public virtual void PlayGame() { }
        /// <summary>
        /// Receives the amount already as text, unlike the decimal cost that Estimate takes.
        /// </summary>
        public virtual void RidePayment(string amount) { }
        public virtual void RideRate(int rate) { }
        public virtual void RideCanceled() { }
        #endregion
    }
}
