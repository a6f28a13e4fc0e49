// Stand-in for Plugin.FirebasePushNotification: a device that has no push token and receives no notifications.
using System;
using System.Collections.Generic;
using Plugin.FirebasePushNotification.Abstractions;

namespace Plugin.FirebasePushNotification.Abstractions
{
    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public string Token { get; set; }
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public IDictionary<string, object> Data { get; set; } = new Dictionary<string, object>();
    }

    public class FirebasePushNotificationResponseEventArgs : FirebasePushNotificationDataEventArgs
    {
    }

    public class FirebasePushNotificationErrorEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

#pragma warning disable CS0067 // no notification ever arrives here
    public class FirebasePushNotification
    {
        public string Token { get; set; }
        public event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;
        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;
        public event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationOpened;
        public event EventHandler<FirebasePushNotificationErrorEventArgs> OnNotificationError;
    }
#pragma warning restore CS0067
}

namespace Plugin.FirebasePushNotification
{
    public static class CrossFirebasePushNotification
    {
        public static Abstractions.FirebasePushNotification Current { get; } = new Abstractions.FirebasePushNotification();
    }
}
