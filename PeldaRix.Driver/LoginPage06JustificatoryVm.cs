using Xamarin.Forms;
using PeldaRix.Services;

namespace PeldaRix.Driver
{
    /// <summary>
    /// Sign-up step between the vehicle and the start times: each document is photographed and
    /// uploaded; missing ones can still be sent later from the account page.
    /// </summary>
    public class LoginPage06JustificatoryVm : JustificatoryVm
    {
        public LoginPage06JustificatoryVm()
        {
            UpdateJustificatoryState();
        }

        public Command NextBtnCmd => new Command(async () =>
        {
            await TkPage.Navigation.PushAsync(new LoginPage07StartScheduler());
        });
    }
}
