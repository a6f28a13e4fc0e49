/*
 * Checks that SendSms passes the number and the text to the messenger only when the device can
 * send, and that it otherwise records nothing and returns false. The shared messenger is locked,
 * cleared and reset to able-to-send so the test leaves it as it found it.
 */
using MasterDetailPageNavigation.Utilities.Impl;
using Plugin.Messaging;
using Xunit;

namespace MasterDetailPageNavigation.Tests
{
    public class MessagingManagerTests
    {
        [Fact]
        public void SendSms_HandsTheSmsOnOnlyWhenTheDeviceCanSend()
        {
            var sms = CrossMessaging.Current.SmsMessenger;
            lock (sms)
            {
                sms.Sent.Clear();
                sms.CanSendSms = true;
                Assert.True(new MessagingManager().SendSms("+541234", "hola"));
                Assert.Equal("+541234", sms.Sent[0].Key);
                Assert.Equal("hola", sms.Sent[0].Value);

                sms.CanSendSms = false;
                Assert.False(new MessagingManager().SendSms("+541234", "otra"));
                // The refused message adds nothing, so only the first one is recorded.
                Assert.Single(sms.Sent);
                sms.CanSendSms = true;
            }
        }
    }
}
