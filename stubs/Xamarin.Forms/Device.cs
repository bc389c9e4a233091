// Stand-in for Xamarin.Forms: Device, Command, Command<T>, DependencyService and MessagingCenter.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";

        /// <summary>
        /// Fixed at Android in this stub; real Xamarin.Forms reports the platform the app actually
        /// runs on.
        /// </summary>
        public static string RuntimePlatform => Android;

        public static void BeginInvokeOnMainThread(Action action) => DeviceHost.Post(action);

        public static void StartTimer(TimeSpan interval, Func<bool> callback) => DeviceHost.AddTimer(interval, callback);

        // Android's sizes in device-independent units.
        public static double GetNamedSize(NamedSize size, Type targetElementType)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }
    }

    public class Command : ICommand
    {
        readonly Action<object> _execute;

        public Command(Action<object> execute) { _execute = execute ?? throw new ArgumentNullException(nameof(execute)); }
        public Command(Action execute) : this(o => execute()) { if (execute == null) throw new ArgumentNullException(nameof(execute)); }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// With no canExecute argument, this always gives true and never raises CanExecuteChanged;
        /// real Command accepts one and raises the event through ChangeCanExecute.
        /// </summary>
        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter) => _execute(parameter);
    }

    public sealed class Command<T> : Command
    {
        /// <summary>
        /// A null execute is not rejected here, unlike the real Command&lt;T&gt;, which throws
        /// ArgumentNullException.
        /// </summary>
        public Command(Action<T> execute) : base(o => { if (Valid(o)) execute((T)o); }) { }

        static bool Valid(object o)
        {
            if (o == null) return !typeof(T).IsValueType || Nullable.GetUnderlyingType(typeof(T)) != null;
            return o is T;
        }
    }

    // One instance per registration, created at the first Get.
    public static class DependencyService
    {
        static readonly Dictionary<Type, Type> Types = new Dictionary<Type, Type>();
        static readonly Dictionary<Type, object> Instances = new Dictionary<Type, object>();
        static readonly object Lock = new object();

        public static void Register<T, TImpl>() where T : class where TImpl : class, T
        {
            lock (Lock) { Types[typeof(T)] = typeof(TImpl); Instances.Remove(typeof(T)); }
        }

        public static T Get<T>() where T : class
        {
            lock (Lock)
            {
                if (!Types.TryGetValue(typeof(T), out var impl)) return null;
                if (!Instances.TryGetValue(typeof(T), out var instance)) Instances[typeof(T)] = instance = Activator.CreateInstance(impl, true);
                return (T)instance;
            }
        }

        internal static void Reset()
        {
            lock (Lock) { Types.Clear(); Instances.Clear(); }
        }
    }

    // Subscriptions are kept (not weak) and matched on message, sender type and argument type.
    public static class MessagingCenter
    {
        sealed class Sub { public string Message; public Type Sender; public Type Args; public Action<object, object> Call; }
        static readonly List<Sub> Subs = new List<Sub>();

        /// <summary>
        /// A null callback is not checked here; real MessagingCenter throws ArgumentNullException
        /// for it.
        /// </summary>
        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
        {
            if (subscriber == null) throw new ArgumentNullException(nameof(subscriber));
            var sub = new Sub { Message = message, Sender = typeof(TSender), Args = typeof(TArgs), Call = (s, a) => { if (source == null || source == s) callback((TSender)s, (TArgs)a); } };
            lock (Subs) Subs.Add(sub);
        }

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
        {
            if (sender == null) throw new ArgumentNullException(nameof(sender));
            Sub[] matches;
            lock (Subs) matches = Subs.Where(s => s.Message == message && s.Sender == typeof(TSender) && s.Args == typeof(TArgs)).ToArray();
            foreach (var s in matches) s.Call(sender, args);
        }

        internal static void Reset()
        {
            lock (Subs) Subs.Clear();
        }
    }
}
