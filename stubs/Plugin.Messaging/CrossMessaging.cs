// Stand-in for Plugin.Messaging (Xam.Plugins.Messaging): the phone's SMS composer.
// It records the recipient and text it is handed; whether the device can send is a setting.
using System.Collections.Generic;

namespace Plugin.Messaging
{
    public interface ISmsTask
    {
        bool CanSendSms { get; }
        void SendSms(string recipient, string message);
    }

    public class SmsTask : ISmsTask
    {
        public bool CanSendSms { get; set; } = true;
        public List<KeyValuePair<string, string>> Sent { get; } = new List<KeyValuePair<string, string>>();

        public void SendSms(string recipient, string message)
        {
            Sent.Add(new KeyValuePair<string, string>(recipient, message));
        }
    }

    public class Messaging
    {
        public SmsTask SmsMessenger { get; } = new SmsTask();
    }

    public static class CrossMessaging
    {
        public static Messaging Current { get; } = new Messaging();
    }
}
