// Stand-in for Plugin.FirebasePushNotification: the members this app uses. This device has no push service,
// so the token is none and never refreshes.
using System;

namespace Plugin.FirebasePushNotification
{
    public delegate void FirebasePushNotificationTokenEventHandler(object source, FirebasePushNotificationTokenEventArgs e);

    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public string Token { get; }
    }

    public interface IFirebasePushNotification
    {
        string Token { get; }
        event FirebasePushNotificationTokenEventHandler OnTokenRefresh;
    }

    public static class CrossFirebasePushNotification
    {
        public static IFirebasePushNotification Current { get; } = new NoPushService();

        class NoPushService : IFirebasePushNotification
        {
            public string Token => null;
            public event FirebasePushNotificationTokenEventHandler OnTokenRefresh;
        }
    }
}
