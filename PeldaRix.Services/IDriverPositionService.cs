/*
 * Contract for starting driver position tracking and checking its status.
 */
namespace PeldaRix.Services
{
    public interface IDriverPositionService
    {
        void StartPositionTracking();

        bool CheckPositionStatus();
    }
}
