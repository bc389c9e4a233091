// Stand-in for Mono.Android and AndroidX: activities, intents and bundles as 004_ValvaLia uses them.
// Host hooks (not in the real library): Activity.Launch, Activity.Finished.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public string Theme { get; set; }
    }

    public class Activity : Context
    {
        public Intent Intent { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        // Ends the app: every activity of it is finished.
        public void FinishAffinity()
        {
            Finished?.Invoke();
        }

        // Host hook: raised when the app ends.
        public static event Action Finished;

        // Host hook: creates the intent's activity and calls its OnCreate with the intent's extras.
        public static Activity Launch(Intent intent)
        {
            var activity = (Activity)Activator.CreateInstance(intent.Target);
            activity.Intent = intent;
            activity.OnCreate(intent.Extras);
            return activity;
        }
    }

    public enum ActivityFlags
    {
        NoAnimation
    }
}

namespace Android.Content
{
    public abstract class Context
    {
        public virtual void StartActivity(Intent intent) => Android.App.Activity.Launch(intent);
    }

    public class Intent
    {
        public Intent(Context packageContext, Type type) => Target = type;

        internal Type Target { get; }
        public Bundle Extras { get; private set; }

        public Intent PutExtras(Bundle extras)
        {
            Extras ??= new Bundle();
            Extras.PutAll(extras);
            return this;
        }

        public string GetStringExtra(string name) => Extras?.GetString(name);

        public Intent AddFlags(Android.App.ActivityFlags flags) => this;
    }
}

namespace Android.OS
{
    public class Bundle
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public void PutString(string key, string value) => values[key] = value;
        public string GetString(string key) => values.TryGetValue(key, out var value) ? value : null;
        public void PutAll(Bundle bundle)
        {
            foreach (var pair in bundle.values)
                values[pair.Key] = pair.Value;
        }
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        R = 30
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.R;
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        // Resource ids are the generated constants as they are: nothing to update.
        public static void UpdateIdValues()
        {
        }
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity
    {
    }
}
