/*
 * Shows a toast message, either as a long or a short alert.
 */
namespace PeldaRix.Services
{
    public interface IToastMessageService
    {
        void LongAlert(string message);

        void ShortAlert(string message);
    }
}
