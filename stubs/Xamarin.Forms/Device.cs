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
        public const string UWP = "UWP";

        public static string RuntimePlatform => Android;

        public static void BeginInvokeOnMainThread(Action action) => DeviceHost.Post(action);

        public static void StartTimer(TimeSpan interval, Func<bool> callback) => DeviceHost.AddTimer(interval, callback);

        public static double GetNamedSize(NamedSize size, Type targetElementType) => GetNamedSize(size);
        public static double GetNamedSize(NamedSize size, Element targetElement) => GetNamedSize(size);

        // Android's sizes in device-independent units.
        static double GetNamedSize(NamedSize size)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }
    }

    [ContentProperty(nameof(Value))]
    public class On
    {
        public IList<string> Platform { get; set; }
        public object Value { get; set; }
    }

    // The value for the running platform (Android), else Default.
    [ContentProperty(nameof(Platforms))]
    public class OnPlatform<T>
    {
        public IList<On> Platforms { get; } = new List<On>();
        public T Default { get; set; }

        public static implicit operator T(OnPlatform<T> onPlatform)
        {
            foreach (var on in onPlatform.Platforms)
                if (on.Platform != null && on.Platform.Contains(Device.RuntimePlatform) && Conversion.TryTo(on.Value, typeof(T), out var v))
                    return (T)v;
            return onPlatform.Default;
        }
    }

    public class Command : ICommand
    {
        readonly Action<object> _execute;
        readonly Func<object, bool> _canExecute;

        public Command(Action<object> execute) { _execute = execute ?? throw new ArgumentNullException(nameof(execute)); }
        public Command(Action execute) : this(o => execute()) { if (execute == null) throw new ArgumentNullException(nameof(execute)); }
        public Command(Action<object> execute, Func<object, bool> canExecute) : this(execute) { _canExecute = canExecute ?? throw new ArgumentNullException(nameof(canExecute)); }
        public Command(Action execute, Func<bool> canExecute) : this(o => execute(), o => canExecute()) { if (execute == null) throw new ArgumentNullException(nameof(execute)); }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);
        public void Execute(object parameter) => _execute(parameter);
        public void ChangeCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public sealed class Command<T> : Command
    {
        public Command(Action<T> execute) : base(o => { if (Valid(o)) execute((T)o); }) { }
        public Command(Action<T> execute, Func<T, bool> canExecute)
            : base(o => { if (Valid(o)) execute((T)o); }, o => Valid(o) && canExecute((T)o)) { }

        static bool Valid(object o)
        {
            if (o == null) return !typeof(T).IsValueType || Nullable.GetUnderlyingType(typeof(T)) != null;
            return o is T;
        }
    }

    public enum DependencyFetchTarget { GlobalInstance, NewInstance }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType) { Implementor = implementorType; }
        internal Type Implementor { get; }
    }

    // One instance per registration, created at the first Get; [assembly: Dependency] types are found in loaded assemblies.
    public static class DependencyService
    {
        static readonly Dictionary<Type, Type> Types = new Dictionary<Type, Type>();
        static readonly Dictionary<Type, object> Instances = new Dictionary<Type, object>();
        static readonly object Lock = new object();

        public static void Register<T>() where T : class => Register<T, T>();

        public static void Register<T, TImpl>() where T : class where TImpl : class, T
        {
            lock (Lock) { Types[typeof(T)] = typeof(TImpl); Instances.Remove(typeof(T)); }
        }

        public static void RegisterSingleton<T>(T instance) where T : class
        {
            lock (Lock) { Types[typeof(T)] = instance.GetType(); Instances[typeof(T)] = instance; }
        }

        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            lock (Lock)
            {
                if (!Types.TryGetValue(typeof(T), out var impl))
                {
                    impl = AppDomain.CurrentDomain.GetAssemblies()
                        .SelectMany(a => a.GetCustomAttributes<DependencyAttribute>())
                        .Select(d => d.Implementor).FirstOrDefault(t => typeof(T).IsAssignableFrom(t));
                    if (impl == null) return null;
                    Types[typeof(T)] = impl;
                }
                if (fetchTarget == DependencyFetchTarget.NewInstance) return (T)Activator.CreateInstance(impl, true);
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
        sealed class Sub { public object Subscriber; public string Message; public Type Sender; public Type Args; public Action<object, object> Call; }
        static readonly List<Sub> Subs = new List<Sub>();

        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
            => Add(subscriber, message, typeof(TSender), null, source, (s, a) => callback((TSender)s));

        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
            => Add(subscriber, message, typeof(TSender), typeof(TArgs), source, (s, a) => callback((TSender)s, (TArgs)a));

        static void Add(object subscriber, string message, Type sender, Type args, object source, Action<object, object> call)
        {
            if (subscriber == null) throw new ArgumentNullException(nameof(subscriber));
            var sub = new Sub { Subscriber = subscriber, Message = message, Sender = sender, Args = args, Call = (s, a) => { if (source == null || source == s) call(s, a); } };
            lock (Subs) Subs.Add(sub);
        }

        public static void Send<TSender>(TSender sender, string message) where TSender : class => Deliver(sender, message, typeof(TSender), null, null);

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
            => Deliver(sender, message, typeof(TSender), typeof(TArgs), args);

        static void Deliver(object sender, string message, Type senderType, Type argsType, object args)
        {
            if (sender == null) throw new ArgumentNullException(nameof(sender));
            Sub[] matches;
            lock (Subs) matches = Subs.Where(s => s.Message == message && s.Sender == senderType && s.Args == argsType).ToArray();
            foreach (var s in matches) s.Call(sender, args);
        }

        public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class => Remove(subscriber, message, typeof(TSender), null);
        public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class => Remove(subscriber, message, typeof(TSender), typeof(TArgs));

        static void Remove(object subscriber, string message, Type sender, Type args)
        {
            lock (Subs) Subs.RemoveAll(s => s.Subscriber == subscriber && s.Message == message && s.Sender == sender && s.Args == args);
        }

        internal static void Reset()
        {
            lock (Subs) Subs.Clear();
        }
    }
}
