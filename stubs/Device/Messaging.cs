// Stand-in for Plugin.Messaging, not served here: the phone dialer writes "CALL <number>" to the output.
using System;

namespace Plugin.Messaging
{
    public class PhoneDialer
    {
        public bool CanMakePhoneCall => true;

        public void MakePhoneCall(string number)
        {
            if (string.IsNullOrWhiteSpace(number)) throw new ArgumentNullException(nameof(number));
            Console.WriteLine("CALL " + number);
        }
    }

    public class Messaging
    {
        public PhoneDialer PhoneDialer { get; } = new PhoneDialer();
    }

    public static class CrossMessaging
    {
        public static Messaging Current { get; } = new Messaging();
    }
}
