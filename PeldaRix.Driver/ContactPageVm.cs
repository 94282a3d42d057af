/*
 * Exposes two commands for contacting support: one opens a mail link, the other dials a fixed
 * number through the messaging plugin's phone dialer.
 */
using System;
using Xamarin.Forms;

namespace PeldaRix.Driver
{
    internal class ContactPageVm : BaseVm
    {
        public ContactPageVm()
        {
        }

        #region CMD

        /// <summary>
        /// The getter builds a new Command on each access.
        /// </summary>
        public Command MailCmd => new Command(() =>
            {
                Device.OpenUri(new Uri("mailto:" + "support@ridehelp.example"));
            }
        );
        public Command TelephoneCmd => new Command(() =>
            {
                var phoneCall = Plugin.Messaging.CrossMessaging.Current.PhoneDialer;

                // On devices that report no calling ability, the command does nothing.
                if (phoneCall.CanMakePhoneCall)
                {
                    phoneCall.MakePhoneCall("0100000000");
                }
            }
        );

        #endregion
    }
}
