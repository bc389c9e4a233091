// Stands in for the phone the app runs on: it starts the activity marked MainLauncher in ValvaLia.Droid, shows the
// current page as text and does what a user does, through the Forms stand-in's DeviceHost. No drawing, no layout.
//   Start()       a fresh phone launches the app; returns the screen.
//   Do(command)   runs one command, lets the app work until idle, returns the screen:
//                 show | tap TARGET | type TARGET TEXT | enter TARGET | pick TARGET N|TEXT | check TARGET | back
//                 | answer BUTTON | scan CODE | wait SECONDS | quit
//                 TARGET: an x:Name, a text on screen, or LIST#N (item N of a list; `#N` = the first list),
//                 optionally followed by a TARGET inside that item. Quote a target holding spaces: "E-mail ou CPF".
//   Screen        title, labels, entries, buttons, switches, pickers, tabs, numbered list items, the open
//                 alert or camera, the addresses opened, the snack bars shown and the errors the app threw.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Device
{
    public class Phone
    {
        // One thing on screen: its element, its line (null when shown inside another line), its name and text.
        sealed class Shown
        {
            public Element Element;
            public string Line, Name, Text, List;
            public int Item;
        }

        readonly List<string> notes = new List<string>();
        Dictionary<Element, string> names;
        int lists;

        public Phone()
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("pt-BR");
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = CultureInfo.DefaultThreadCurrentCulture;
            Launcher.Opened += address => notes.Add("(opens " + address + ")");
            Xamarin.CommunityToolkit.Extensions.SnackBarExtensions.Shown += message => notes.Add("(snack bar: " + message + ")");
            Activity.Finished += () => Ended = true;
        }

        public bool Ended { get; private set; }

        public string Start(Bundle extras = null)
        {
            DeviceHost.Reset();
            Ended = false;
            var launcher = Assembly.Load("ValvaLia.Droid").GetTypes()
                .First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var intent = new Intent(null, launcher);
            if (extras != null)
                intent.PutExtras(extras);
            DeviceHost.Run(() => Activity.Launch(intent));
            return Screen;
        }

        public string Do(string command)
        {
            var (verb, rest) = Split(command.Trim());
            string said = null;
            try
            {
                switch (verb.ToLowerInvariant())
                {
                    case "":
                    case "show":
                        break;
                    case "tap":
                        DeviceHost.Tap(Find(rest, e => true));
                        break;
                    case "type":
                        var (input, text) = Split(rest);
                        DeviceHost.Type(Find(input, e => e is InputView), text);
                        break;
                    case "enter":
                        DeviceHost.Enter(Find(rest, e => e is InputView));
                        break;
                    case "pick":
                        var (target, choice) = Split(rest);
                        choice = Unquote(choice);
                        var picker = (Picker)Find(target, e => e is Picker);
                        var index = picker.Items.IndexOf(picker.Items.FirstOrDefault(i => string.Equals(i, choice, StringComparison.OrdinalIgnoreCase)));
                        DeviceHost.Pick(picker, index >= 0 ? index : int.Parse(choice) - 1);
                        break;
                    case "check":
                        DeviceHost.Tap(Find(rest, e => e is Switch || e is CheckBox || e is RadioButton));
                        break;
                    case "back":
                        if (DeviceHost.OpenRequest != null)
                            DeviceHost.Answer(null);
                        else if (!DeviceHost.Back())
                            Ended = true;
                        break;
                    case "answer":
                        if (DeviceHost.OpenRequest == null || DeviceHost.OpenRequest.Kind == "scan")
                            throw new InvalidOperationException("No alert is open.");
                        DeviceHost.Answer(Unquote(rest));
                        break;
                    case "scan":
                        if (DeviceHost.OpenRequest?.Kind != "scan")
                            throw new InvalidOperationException("The camera is not open.");
                        DeviceHost.Answer(rest);
                        break;
                    case "wait":
                        DeviceHost.AdvanceTime(TimeSpan.FromSeconds(double.Parse(rest, CultureInfo.InvariantCulture)));
                        break;
                    case "quit":
                        Ended = true;
                        return "";
                    default:
                        said = "? commands: show, tap, type, enter, pick, check, back, answer, scan, wait, quit";
                        break;
                }
            }
            catch (Exception e) when (e is ArgumentException || e is InvalidOperationException || e is FormatException)
            {
                said = "? " + e.Message;
            }
            return (said == null ? "" : said + "\n") + Screen;
        }

        public string Screen
        {
            get
            {
                var sb = new StringBuilder();
                var page = DeviceHost.CurrentPage;
                if (Ended)
                    sb.AppendLine("(the app has closed)");
                else if (page != null)
                {
                    sb.AppendLine("== " + (string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title) + " ==");
                    var tabs = new List<string>();
                    foreach (var s in Walk().Append(null))
                    {
                        if (s?.Element is TabViewItem)
                        {
                            tabs.Add(s.Line);
                            continue;
                        }
                        if (tabs.Count > 0)
                            sb.AppendLine("tabs: " + string.Join(" | ", tabs));
                        tabs.Clear();
                        if (!string.IsNullOrWhiteSpace(s?.Line))
                            sb.AppendLine(s.Line);
                    }
                    var r = DeviceHost.OpenRequest;
                    if (r?.Kind == "scan")
                        sb.AppendLine("-- camera: " + string.Join(" / ", new[] { r.Title, r.Message }.Where(x => !string.IsNullOrEmpty(x))) + " (scan CODE, or back)");
                    else if (r != null)
                        sb.AppendLine($"-- {r.Kind}: {r.Title}\n{r.Message}\n-- " + string.Join(" ", r.Buttons.Select(b => "[" + b + "]")));
                }
                notes.ForEach(n => sb.AppendLine(n));
                notes.Clear();
                foreach (var e in DeviceHost.Errors)
                    sb.AppendLine("! " + e.GetType().Name + ": " + e.Message);
                DeviceHost.Errors.Clear();
                return sb.ToString();
            }
        }

        List<Shown> Walk()
        {
            names = new Dictionary<Element, string>();
            lists = 0;
            var all = new List<Shown>();
            if (DeviceHost.CurrentPage != null)
                Walk(DeviceHost.CurrentPage, all);
            return all;
        }

        void Walk(Element e, List<Shown> into)
        {
            NameFields(e);
            names.TryGetValue(e, out var name);
            var s = new Shown { Element = e, Name = name };
            switch (e)
            {
                case Label l:
                    s.Text = s.Line = l.FormattedText?.ToString() ?? l.Text;
                    if (l.TextType == TextType.Html)
                        s.Text = s.Line = Plain(s.Text);
                    break;
                case Button b:
                    s.Text = b.Text;
                    s.Line = "[" + (b.Text ?? name) + "]";
                    break;
                case ImageButton b:
                    s.Text = Describe(b.Source);
                    s.Name = name ?? TapName(e);
                    s.Line = "[" + (s.Name ?? "image " + s.Text) + "]";
                    break;
                case ZXing.Net.Mobile.Forms.ZXingBarcodeImageView q:
                    s.Line = q.Matrix == null ? null : "qr code: " + Read(q.Matrix);
                    break;
                case Image i when i.GestureRecognizers.Count > 0:
                    s.Text = Describe(i.Source);
                    s.Name = name ?? TapName(e);
                    // A picture from an address (a banner) shows it too, so one can tell which is on screen.
                    s.Line = "[" + (s.Name ?? "image " + s.Text) + (s.Name != null && i.Source is UriImageSource ? " " + s.Text : "") + "]";
                    break;
                case InputView i:
                    s.Text = i.Placeholder;
                    var value = i is Entry { IsPassword: true } ? new string('*', i.Text?.Length ?? 0) : i.Text;
                    s.Line = $"{name ?? i.GetType().Name.ToLowerInvariant()}: \"{value}\"" + (i.Placeholder == null ? "" : $" ({i.Placeholder})");
                    break;
                case Picker p:
                    s.Text = p.Title;
                    s.Line = $"{name ?? "picker"}: {(p.SelectedIndex < 0 ? "-" : p.Items[p.SelectedIndex])} ({p.Title}) {{"
                        + string.Join(" | ", p.Items.Select((x, n) => $"{n + 1} {x}")) + "}";
                    break;
                case Switch w:
                    s.Line = $"{name ?? "switch"}: {(w.IsToggled ? "on" : "off")}";
                    break;
                case CheckBox c:
                    s.Line = $"[{(c.IsChecked ? "x" : " ")}] {name ?? "check box"}";
                    break;
                case RadioButton r when !(r.Content is View):
                    s.Text = r.Content?.ToString();
                    s.Line = $"({(r.IsChecked ? "o" : " ")}) {s.Text ?? name}";
                    break;
                case ActivityIndicator a:
                    s.Line = a.IsRunning ? "(loading)" : null;
                    break;
                case WebView w:
                    s.Line = Plain((w.Source as HtmlWebViewSource)?.Html);
                    break;
                case MenuItem m:
                    s.Text = m.Text;
                    // A toolbar icon without text goes by its name, the view-model command it runs or its Clicked handler.
                    s.Name = name ?? (m.Text == null ? CommandName(m, m.Command) : null) ?? Handler(m, "Clicked")?.Method.Name;
                    s.Line = "[" + (m.Text ?? s.Name) + "]";
                    break;
                case TabViewItem t:
                    s.Text = t.Text;
                    s.Line = t.IsSelected ? "*" + t.Text + "*" : t.Text;
                    break;
                default:
                    var start = into.Count;
                    Children(e, into);
                    // A tappable view showing no text goes by its name, its command or its handler.
                    if (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()
                        && into.Skip(start).All(x => string.IsNullOrWhiteSpace(x.Line)))
                    {
                        s.Name = name ?? TapName(e);
                        s.Line = "[" + (s.Name ?? "tap") + "]";
                        into.Insert(start, s);
                    }
                    return;
            }
            if (!string.IsNullOrWhiteSpace(s.Line) || s.Text != null)
                into.Add(s);
        }

        // A list shows its items numbered, each on one line; anything else shows its visible children in order.
        void Children(Element e, List<Shown> into)
        {
            var kids = DeviceHost.VisibleChildren(e);
            var source = (e as ItemsView)?.ItemsSource ?? (e as ItemsView<Cell>)?.ItemsSource ?? BindableLayout.GetItemsSource(e);
            if (source == null)
            {
                foreach (var k in kids)
                    Walk(k, into);
                return;
            }
            var items = source.Cast<object>().ToList();
            var list = names.TryGetValue(e, out var name) ? name : "list" + ++lists;
            into.Add(new Shown { Element = e, Name = list, Line = $"list {list}:" + (items.Count == 0 ? " (empty)" : "") });
            int n = 0;
            foreach (var k in kids)
            {
                if (!items.Contains(k.BindingContext))
                {
                    Walk(k, into);
                    continue;
                }
                var inside = new List<Shown>();
                Walk(k, inside);
                var item = new Shown { Element = k, List = list, Item = ++n, Line = $"  {list}#{n}:" };
                into.Add(item);
                // An item holding a list shows its lines below it, any other on one line.
                if (!inside.Any(x => x.List == null && x.Line?.StartsWith("list ") == true))
                {
                    item.Line = $"  {list}#{n} " + string.Join(" | ", inside.Select(x => x.Line).Where(x => !string.IsNullOrWhiteSpace(x))).Replace('\n', ' ');
                    inside.ForEach(x => x.Line = null);
                }
                into.AddRange(inside);
            }
        }

        // The x:Name of an element is the name of the field that holds it in the page or view the app defines.
        void NameFields(Element e)
        {
            for (var t = e.GetType(); t != null && !IsStandIn(t.Assembly); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.Name.Contains('<') && f.GetValue(e) is Element el && !names.ContainsKey(el))
                        names[el] = f.Name;
        }

        // The view-model property (on the view or up the tree) holding the command of a tap, else the tap handler's name.
        static string TapName(Element e)
        {
            var taps = ((View)e).GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            var command = e is ImageButton b ? b.Command : taps.Select(t => t.Command).FirstOrDefault(c => c != null);
            var named = CommandName(e, command);
            if (named != null)
                return named;
            // A lambda's compiler-made name says nothing: such a tap goes by what it shows.
            return taps.Select(t => Handler(t, "Tapped")).FirstOrDefault(d => d != null && !d.Method.Name.Contains('<'))?.Method.Name;
        }

        // The handler of an event the Forms stand-in declares on T (its backing field).
        static Delegate Handler<T>(T o, string evento) => typeof(T).GetField(evento, BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(o) as Delegate;

        static string CommandName(Element e, System.Windows.Input.ICommand command)
        {
            for (var p = e; command != null && p != null; p = p.Parent)
            {
                var vm = p.BindingContext;
                var found = vm?.GetType().GetProperties().FirstOrDefault(x => typeof(System.Windows.Input.ICommand).IsAssignableFrom(x.PropertyType)
                    && x.GetIndexParameters().Length == 0 && x.GetValue(vm) == command);
                if (found != null)
                    return found.Name;
            }
            return null;
        }

        // What a camera reads off a code on the screen: ZXing.Net decodes the matrix the view drew.
        static string Read(ZXing.Common.BitMatrix m)
        {
            var light = new byte[m.Width * m.Height];
            for (int y = 0; y < m.Height; y++)
                for (int x = 0; x < m.Width; x++)
                    light[y * m.Width + x] = m[x, y] ? (byte)0 : (byte)255;
            var read = new ZXing.BarcodeReaderGeneric().Decode(new ZXing.RGBLuminanceSource(light, m.Width, m.Height, ZXing.RGBLuminanceSource.BitmapFormat.Gray8));
            return read?.Text ?? "(unreadable)";
        }

        static bool IsStandIn(Assembly a)
        {
            var n = a.GetName().Name;
            return n.StartsWith("Xamarin.") || n.StartsWith("FFImageLoading") || n.StartsWith("ZXing") || n.StartsWith("System.");
        }

        Element Find(string target, Func<Element, bool> kind)
        {
            target = Unquote(target);
            var all = Walk();
            var m = Regex.Match(target, @"^(\S*)#(\d+)(?:\s+(.+))?$");
            var list = m.Success ? all.FirstOrDefault(x => x.Item == 0 && x.Name != null && x.Line?.StartsWith("list ") == true
                && (m.Groups[1].Value == "" || x.Name == m.Groups[1].Value))?.Name : null;
            if (list != null)
            {
                var item = all.FirstOrDefault(x => x.List == list && x.Item == int.Parse(m.Groups[2].Value))?.Element
                    ?? throw new ArgumentException($"No item {target} on screen.");
                if (!m.Groups[3].Success)
                    return item;
                all = all.Where(x => Inside(x.Element, item)).ToList();
                target = Unquote(m.Groups[3].Value);
            }
            // TEXT#N: the Nth control that TEXT finds.
            var nth = Regex.Match(target, @"^(.+)#(\d+)$");
            var skip = nth.Success ? int.Parse(nth.Groups[2].Value) - 1 : 0;
            if (nth.Success)
                target = nth.Groups[1].Value;
            bool Is(Shown s, Func<string, bool> test) => s.Name != null && test(s.Name) || s.Text != null && test(s.Text);
            var tests = new Func<string, bool>[]
            {
                x => x == target,
                x => string.Equals(x, target, StringComparison.OrdinalIgnoreCase),
                x => x.Contains(target, StringComparison.OrdinalIgnoreCase)
            };
            foreach (var test in tests)
            {
                var found = all.Where(s => kind(s.Element) && Is(s, test)).Skip(skip).FirstOrDefault();
                if (found != null)
                    return found.Element;
                // A control without text of its own goes by the text beside it.
                var beside = all.Where(s => Is(s, test)).Skip(skip).FirstOrDefault();
                var near = beside == null ? null : all.FirstOrDefault(s => kind(s.Element) && s.Element.Parent == beside.Element.Parent);
                if (near != null)
                    return near.Element;
            }
            throw new ArgumentException($"No \"{target}\" on screen.");
        }

        static bool Inside(Element e, Element root)
        {
            for (; e != null; e = e.Parent)
                if (e == root)
                    return true;
            return false;
        }

        static (string, string) Split(string s)
        {
            s = s.Trim();
            var end = s.StartsWith("\"") ? s.IndexOf('"', 1) + 1 : s.IndexOf(' ');
            if (end <= 0)
                return (s, "");
            return (s.Substring(0, end), s.Substring(end).Trim());
        }

        static string Unquote(string s) => s.Trim().Trim('"');

        static string Describe(ImageSource source) => source switch
        {
            FileImageSource f => f.File,
            UriImageSource u => u.Uri?.ToString(),
            FontImageSource g => g.Glyph?.Any(c => c >= '\uE000' && c <= '\uF8FF') != false ? "icon " + g.Color : g.Glyph,
            _ => "image"
        };

        static string Plain(string html) => html == null ? null
            : System.Net.WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(html, "<[^>]*>", " "), @"\s+", " ").Trim());
    }
}
