/*
 * Sends an SMS through Plugin.Messaging's shared SMS messenger, returning false without sending
 * when the device reports it cannot send.
 */
using MasterDetailPageNavigation.Utilities.Interfaces;
using Plugin.Messaging;

namespace MasterDetailPageNavigation.Utilities.Impl
{
    public class MessagingManager : IMessagingManager
    {
        public bool SendSms(string cellPhone, string message)
        {
            ISmsTask smsMessager = CrossMessaging.Current.SmsMessenger;
            if (smsMessager.CanSendSms)
                smsMessager.SendSms(cellPhone, message);
            else
                return false; 
            // True only means CanSendSms held and the send call returned.
            return true;
        }
    }
}
