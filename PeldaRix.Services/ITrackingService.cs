/*
 * Tracking events along the traveller journey: registration pages, card, estimate, payment choice,
 * no taxi, confirmation, approach, onboard, game, payment, rating and cancellation.
 */
namespace PeldaRix.Services
{
    public interface ITrackingService
    {
        void Registration(string completedPage);

        void RegisterCreditCard();

        void Estimate(int duration, decimal cost);

        void EstimationValidated();

        void PaymentChoice(string method);

        void NoTaxi();

        void RideConfirmed();

        void Approach();

        void Onboard();

        void PlayGame();

        void RidePayment(string amount);

        void RideRate(int rate);

        void RideCanceled();
    }
}
