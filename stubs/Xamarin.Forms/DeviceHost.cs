// Stand-in host (not part of Xamarin.Forms): the phone around the app, used by the device program and the tests.
//
// Main thread   Post(action), Run(action), Run(func), RunUntilIdle(timeout): a single-threaded SynchronizationContext
//               loop that runs on the thread calling them. Device.BeginInvokeOnMainThread and every await of app code
//               come back to it. Idle = nothing queued, no async void operation running (unless a device request is
//               open), no HTTP request in flight, and nothing posted for SettleTime. Errors: what app code threw.
// Clock         Now, AdvanceTime(span): Device.StartTimer timers fire on this virtual clock only.
// Requests      Request(kind, title, message, buttons) opens a request to the device ("alert", "sheet", "scan"…);
//               OpenRequest is the first open one, Answer(text) completes it (null = cancel).
// Screen        CurrentPage (top modal, else MainPage; a NavigationPage shows its top page);
//               VisibleChildren(element): its children on screen, in order (invisible ones skipped).
// User          Tap(element), Type(element, text), Enter(element), Pick(picker, index), Back(), Start(app).
//               Each runs on the main thread and then until idle. Controls say what a tap does and what they show
//               through IDeviceView.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms.Internals
{
    // Stand-in hook: a view that shows other children than its logical ones, or that does something when tapped.
    public interface IDeviceView
    {
        IEnumerable<Element> VisibleChildren => ((Element)this).LogicalChildren;

        // The phone tapped this view (via: the child the tap came through, or null); true when the tap was used.
        bool Tap(Element via) => false;
    }

    public sealed class DeviceRequest
    {
        internal DeviceRequest(string kind, string title, string message, string[] buttons)
        {
            Kind = kind; Title = title; Message = message; Buttons = buttons;
        }

        public string Kind { get; }
        public string Title { get; }
        public string Message { get; }
        public IReadOnlyList<string> Buttons { get; }
        internal readonly TaskCompletionSource<string> Result = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
    }

    public static class DeviceHost
    {
        sealed class Loop : SynchronizationContext
        {
            readonly Queue<(SendOrPostCallback, object)> _queue = new Queue<(SendOrPostCallback, object)>();
            public int Operations;

            /// <summary>
            /// The base SynchronizationContext hands posted work to the thread pool; this one
            /// queues it for whichever thread is inside RunUntilIdle.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state)
            {
                lock (_queue) { _queue.Enqueue((d, state)); Monitor.PulseAll(_queue); }
            }

            public override void Send(SendOrPostCallback d, object state) => d(state);
            /// <summary>
            /// The base class returns a new plain context here; returning this keeps every copy
            /// posting to the same loop.
            /// </summary>
            public override SynchronizationContext CreateCopy() => this;
            /// <summary>
            /// These calls do nothing in the base class; here they count async void methods still
            /// running, which Quiet waits on.
            /// </summary>
            public override void OperationStarted() => Interlocked.Increment(ref Operations);
            public override void OperationCompleted() => Interlocked.Decrement(ref Operations);

            public bool TryTake(out (SendOrPostCallback, object) work)
            {
                lock (_queue)
                {
                    if (_queue.Count > 0) { work = _queue.Dequeue(); return true; }
                    work = default;
                    return false;
                }
            }

            public bool Wait(int ms)
            {
                lock (_queue) return _queue.Count > 0 || Monitor.Wait(_queue, ms) && _queue.Count > 0;
            }
        }

        sealed class Timer { public TimeSpan Due, Interval; public Func<bool> Callback; }

        // Counts HttpClient requests in flight through the runtime's own "System.Net.Http" events, raised on the calling
        // thread when a request starts and after its response is read.
        sealed class HttpWatch : EventListener
        {
            public static int InFlight;

            protected override void OnEventSourceCreated(EventSource source)
            {
                if (source.Name == "System.Net.Http") EnableEvents(source, EventLevel.Informational);
            }

            protected override void OnEventWritten(EventWrittenEventArgs e)
            {
                if (e.EventName == "RequestStart") Interlocked.Increment(ref InFlight);
                else if (e.EventName == "RequestStop") Interlocked.Decrement(ref InFlight);
            }
        }

        static Loop Main = new Loop();
        static readonly List<Timer> Timers = new List<Timer>();
        static readonly List<DeviceRequest> Requests = new List<DeviceRequest>();
        static int _running;
        static VisualElement _focused;

        static readonly HttpWatch Http = new HttpWatch();

        public static List<Exception> Errors { get; } = new List<Exception>();
        public static TimeSpan Now { get; private set; }
        public static TimeSpan SettleTime { get; } = TimeSpan.FromMilliseconds(30);
        public static bool IsMainThread => _running > 0 && SynchronizationContext.Current == Main;

        public static void Post(Action action) => Main.Post(s => action(), null);

        public static bool Run(Action action, TimeSpan? timeout = null)
        {
            if (IsMainThread) { action(); return true; }
            Post(action);
            return RunUntilIdle(timeout);
        }

        public static T Run<T>(Func<T> func, TimeSpan? timeout = null)
        {
            T result = default;
            Run(() => { result = func(); }, timeout);
            return result;
        }

        static bool Quiet() => (Main.Operations <= 0 || Requests.Count > 0) && HttpWatch.InFlight <= 0;

        // Runs posted work until the app is idle; false when the timeout (default 30 s) came first.
        public static bool RunUntilIdle(TimeSpan? timeout = null)
        {
            var clock = Stopwatch.StartNew();
            var quiet = Stopwatch.StartNew();
            var limit = timeout ?? TimeSpan.FromSeconds(30);
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(Main);
            _running++;
            try
            {
                while (true)
                {
                    bool worked = false;
                    while (Main.TryTake(out var work))
                    {
                        worked = true;
                        try { work.Item1(work.Item2); }
                        catch (Exception e) { Errors.Add(e); }
                    }
                    if (worked || !Quiet()) quiet.Restart();
                    else if (quiet.Elapsed >= SettleTime) return true;
                    if (clock.Elapsed > limit) return false;
                    Main.Wait(5);
                }
            }
            finally
            {
                _running--;
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        // ---- the virtual clock ----

        internal static void AddTimer(TimeSpan interval, Func<bool> callback)
        {
            if (interval < TimeSpan.FromMilliseconds(1)) interval = TimeSpan.FromMilliseconds(1);
            lock (Timers) Timers.Add(new Timer { Due = Now + interval, Interval = interval, Callback = callback });
        }

        public static void AdvanceTime(TimeSpan span)
        {
            var end = Now + span;
            while (true)
            {
                Timer next;
                lock (Timers) next = Timers.Where(t => t.Due <= end).OrderBy(t => t.Due).FirstOrDefault();
                if (next == null) break;
                if (next.Due > Now) Now = next.Due;
                bool again = false;
                Run(() => again = next.Callback());
                lock (Timers)
                {
                    if (again) next.Due += next.Interval;
                    else Timers.Remove(next);
                }
            }
            Now = end;
            RunUntilIdle();
        }

        // ---- requests to the device ----

        public static Task<string> Request(string kind, string title, string message, params string[] buttons)
        {
            var r = new DeviceRequest(kind, title, message, buttons ?? new string[0]);
            lock (Requests) Requests.Add(r);
            return r.Result.Task;
        }

        public static DeviceRequest OpenRequest
        {
            get { lock (Requests) return Requests.FirstOrDefault(); }
        }

        public static void Answer(string text)
        {
            var r = OpenRequest ?? throw new InvalidOperationException("No request is open.");
            if (text != null && r.Buttons.Count > 0)
            {
                var b = r.Buttons.FirstOrDefault(x => string.Equals(x, text, StringComparison.OrdinalIgnoreCase))
                    ?? throw new ArgumentException($"'{text}' is not one of: {string.Join(", ", r.Buttons)}");
                text = b;
            }
            lock (Requests) Requests.Remove(r);
            Run(() => r.Result.SetResult(text));
        }

        // ---- the screen ----

        public static Page CurrentPage
        {
            get
            {
                var page = Application.Current?.TopPage;
                while (page is NavigationPage np && np.CurrentPage != null) page = np.CurrentPage;
                return page;
            }
        }

        public static IEnumerable<Element> VisibleChildren(Element element)
        {
            var kids = element is IDeviceView d ? d.VisibleChildren : element.LogicalChildren;
            return kids.Where(c => c != null && !(c is VisualElement v && !v.IsVisible)).ToList();
        }

        internal static void Focusing(VisualElement e)
        {
            if (_focused != null && _focused != e) _focused.Unfocus();
            _focused = e;
        }

        internal static void Unfocusing(VisualElement e)
        {
            if (_focused == e) _focused = null;
        }

        // ---- what the user does ----

        public static void Start(Application app) => Run(() => app.SendStart());

        // A tap goes to the element, then up its parents until one uses it (gesture recognizers first).
        public static void Tap(Element element)
        {
            if (element == null) throw new ArgumentNullException(nameof(element));
            Run(() => TapCore(element));
        }

        static void TapCore(Element element)
        {
            Element via = null;
            for (var e = element; e != null && !(e is Page); via = e, e = e.Parent)
            {
                if (e is VisualElement ve && !ve.IsEnabled) return;
                var gestures = (e as View)?.GestureRecognizers ?? (e as Span)?.GestureRecognizers;
                var taps = gestures?.OfType<TapGestureRecognizer>().ToList();
                if (taps != null && taps.Count > 0)
                {
                    foreach (var t in taps) t.SendTapped(e);
                    return;
                }
                if (e is IDeviceView d && d.Tap(via)) return;
            }
        }

        // Types into an entry, search bar or editor one character at a time, replacing its text.
        public static void Type(Element element, string text)
        {
            if (!(element is InputView input)) throw new ArgumentException("Not a text input: " + element);
            Run(() => TypeCore(input, text));
        }

        static void TypeCore(InputView input, string text)
        {
            input.Focus();
            if (!string.IsNullOrEmpty(input.Text)) input.Text = "";
            foreach (var c in text ?? "")
                if ((input.Text ?? "").Length < input.MaxLength) input.Text = (input.Text ?? "") + c;
        }

        // The keyboard's enter key: Completed/ReturnCommand, or the search of a search bar.
        public static void Enter(Element element) => Run(() => (element as InputView)?.SendEnter());

        public static void Pick(Picker picker, int index)
        {
            if (index < 0 || index >= (picker ?? throw new ArgumentNullException(nameof(picker))).Items.Count)
                throw new ArgumentOutOfRangeException(nameof(index), $"The picker has {picker.Items.Count} items.");
            Run(() => PickCore(picker, index));
        }

        static void PickCore(Picker picker, int index)
        {
            picker.Focus();
            picker.SelectedIndex = index;
            picker.Unfocus();
        }

        // The Back button; false when nothing used it (the app would close).
        public static bool Back() => Run(() => Application.Current?.TopPage?.SendBackButtonPressed() ?? false);

        // A fresh phone: no app, timers, requests, messages, services or errors; work left by the old app is dropped.
        public static void Reset()
        {
            Main = new Loop();
            lock (Timers) Timers.Clear();
            lock (Requests) Requests.Clear();
            Errors.Clear();
            _focused = null;
            Application.Current = null;
            MessagingCenter.Reset();
            DependencyService.Reset();
        }
    }
}
