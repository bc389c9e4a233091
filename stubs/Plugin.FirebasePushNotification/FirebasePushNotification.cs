// Stand-in for Plugin.FirebasePushNotification: the members this app uses. This device's push token is made
// on its first use and kept in the app's data folder (push-token.txt), as a phone keeps its own; it never refreshes.
using System;
using System.IO;
using Xamarin.Essentials;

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
        public static IFirebasePushNotification Current { get; } = new DevicePushService();

        class DevicePushService : IFirebasePushNotification
        {
            public string Token
            {
                get
                {
                    var file = Path.Combine(FileSystem.AppDataDirectory, "push-token.txt");
                    if (!File.Exists(file))
                        File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                    return File.ReadAllText(file);
                }
            }

            public event FirebasePushNotificationTokenEventHandler OnTokenRefresh;
        }
    }
}
