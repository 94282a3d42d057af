/*
 * States of a hail and the ride that follows it, from HailSent to RideNotation.
 */
namespace PeldaRix.Services
{
    public enum HailAndRideSteps
    {
        HailSent,
        HailReceived,
        HailCustomerConfirm,
        HailIncoming,
        HailTravellerCanceled,
        HailTravellerTimeout,
        HailTravellerProblem,
        RideOngoing,
        RideOutboarding,
        RidePayment,
        RideNotation
    }
}
