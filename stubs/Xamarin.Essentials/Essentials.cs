// Stand-in for Xamarin.Essentials: only the members this app uses, on a plain computer.
// Host hooks (not in the real library): Launcher.Opened, Clipboard.Text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        // The setting ECOM_APP_DATA, else ~/.valvalia; created when missing.
        public static string AppDataDirectory
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("ECOM_APP_DATA");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".valvalia");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
    }

    // The versions launched so far are kept one a line in versions.txt in the app data folder.
    public static class VersionTracking
    {
        const string Version = "2.0.3"; // the app's version on this device
        static bool firstEver, firstForCurrent;

        public static void Track()
        {
            var file = Path.Combine(FileSystem.AppDataDirectory, "versions.txt");
            var seen = File.Exists(file) ? new List<string>(File.ReadAllLines(file)) : new List<string>();
            firstEver = seen.Count == 0;
            firstForCurrent = !seen.Contains(Version);
            if (firstForCurrent)
                File.AppendAllLines(file, new[] { Version });
        }

        public static bool IsFirstLaunchEver => firstEver;
        public static bool IsFirstLaunchForCurrentVersion => firstForCurrent;
        public static string CurrentVersion => Version;
    }

    public enum BrowserLaunchMode { SystemPreferred }

    public static class Launcher
    {
        // Host hook: raised with each address the app opens; the device shows it.
        public static event Action<string> Opened;

        public static Task OpenAsync(Uri uri)
        {
            Open(uri.AbsoluteUri);
            return Task.CompletedTask;
        }

        internal static void Open(string address) => Opened?.Invoke(address);
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            Launcher.Open(uri);
            return Task.CompletedTask;
        }

        public static Task<bool> OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            Launcher.Open(uri.AbsoluteUri);
            return Task.FromResult(true);
        }
    }

    public static class Clipboard
    {
        // Host hook: the text last copied.
        public static string Text { get; private set; }

        public static Task SetTextAsync(string text)
        {
            Text = text;
            return Task.CompletedTask;
        }
    }
}
