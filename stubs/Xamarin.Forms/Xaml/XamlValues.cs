// Stand-in for Xamarin.Forms.Xaml's member lookup, markup extensions and type converters: attribute strings
// become colours, thicknesses, layout options, grid lengths, enums, types, bindable properties and so on.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    partial class XamlLoader
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        // -- members ------------------------------------------------------------------------------------------

        sealed class Member
        {
            public string Name;
            public Type Type;
            public PropertyInfo Clr;
            public BindableProperty Bp;
            public MethodInfo SetStatic, GetStatic;
            public EventInfo Event;

            public object Get(object obj) =>
                Clr?.GetMethod != null ? Clr.GetValue(obj)
                : GetStatic != null ? GetStatic.Invoke(null, new[] { obj })
                : Bp != null && obj is BindableObject b ? b.GetValue(Bp) : null;
        }

        static Member FindMember(object obj, Type owner, string name, XElement e)
        {
            var m = new Member { Name = name };
            const BindingFlags S = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            if (owner == null)
            {
                var t = obj.GetType();
                m.Event = t.GetEvent(name);
                m.Clr = BindingExpression.Prop(t, name);
                m.Bp = t.GetField(name + "Property", S)?.GetValue(null) as BindableProperty;
            }
            else
            {
                m.Bp = owner.GetField(name + "Property", S)?.GetValue(null) as BindableProperty;
                m.SetStatic = owner.GetMethods(S).FirstOrDefault(x => x.Name == "Set" + name && x.GetParameters().Length == 2);
                m.GetStatic = owner.GetMethods(S).FirstOrDefault(x => x.Name == "Get" + name && x.GetParameters().Length == 1);
            }
            m.Type = m.Clr?.PropertyType ?? m.Bp?.ReturnType ?? m.SetStatic?.GetParameters()[1].ParameterType ?? m.GetStatic?.ReturnType;
            if (m.Type == null && m.Event == null)
                throw new XamlParseException($"XAML: '{(owner ?? obj.GetType()).Name}' has no property or event '{name}'", e);
            return m;
        }

        void Assign(object obj, Member member, object value, XElement e)
        {
            if (value is NoValue)
                return;
            if (value is DynamicResourceRef d)
            {
                if (member.Bp == null || !(obj is Element dbo))
                    throw new XamlParseException($"DynamicResource needs a BindableProperty ({member.Name})", e);
                dbo.SetDynamicResource(member.Bp, d.Key);
                return;
            }
            if (value is BindingBase binding && member.Bp != null && !typeof(BindingBase).IsAssignableFrom(member.Type) && obj is BindableObject bbo)
            {
                bbo.SetBinding(member.Bp, binding);
                return;
            }
            value = Coerce(value, member.Type, e);
            if (member.Clr?.SetMethod?.IsPublic == true)
                member.Clr.SetValue(obj, value);
            else if (member.Bp != null && obj is BindableObject bo)
                bo.SetValue(member.Bp, value);
            else if (member.SetStatic != null)
                member.SetStatic.Invoke(null, new[] { obj, value });
            else
                throw new XamlParseException($"Property \"{member.Name}\" is read-only", e);
        }

        object Coerce(object value, Type type, XElement e)
        {
            if (value == null || type == null)
                return value;
            if (value is string s)
                return ConvertFrom(s, type, e);
            return Conversion.TryTo(value, type, out var converted) ? converted : value;
        }

        // -- strings to values --------------------------------------------------------------------------------

        object ConvertFrom(string s, Type type, XElement e)
        {
            var nullable = Nullable.GetUnderlyingType(type);
            if (nullable != null)
                return s.Length == 0 ? null : ConvertFrom(s, nullable, e);
            if (type == typeof(string) || type == typeof(object))
                return s;
            s = s.Trim();
            if (type.IsEnum)
                return Enum.Parse(type, s.Replace(" ", ""), true);
            if (type == typeof(bool))
                return bool.Parse(s);
            // A text that is not a number reads as a NamedSize name such as Large for any double
            // property here, and Device is asked for the size with no target type; Xamarin.Forms
            // reads these names only on properties that carry FontSizeConverter.
            if (type == typeof(double) && !double.TryParse(s, NumberStyles.Float, Inv, out _) && Enum.TryParse(s, true, out NamedSize size))
                return Device.GetNamedSize(size, null);
            if (type.IsPrimitive || type == typeof(decimal))
                return System.Convert.ChangeType(s, type, Inv);
            if (type == typeof(TimeSpan))
                return ParseTimeSpan(s);
            if (type == typeof(Type))
                return ResolveTypeName(s, e);
            if (type == typeof(Color))
                return ParseColor(s, e);
            if (type == typeof(Thickness))
            {
                var v = Numbers(s);
                return v.Length == 1 ? new Thickness(v[0]) : v.Length == 2 ? new Thickness(v[0], v[1]) : new Thickness(v[0], v[1], v[2], v[3]);
            }
            if (type == typeof(CornerRadius))
            {
                var v = Numbers(s);
                return v.Length == 1 ? new CornerRadius(v[0]) : new CornerRadius(v[0], v[1], v[2], v[3]);
            }
            if (type == typeof(Rectangle))
            {
                var v = Numbers(s);
                return new Rectangle(v[0], v[1], v[2], v[3]);
            }
            if (type == typeof(Point))
            {
                var v = Numbers(s);
                return new Point(v[0], v[1]);
            }
            if (type == typeof(GridLength))
                return GridLengths.Parse(s).Single();
            if (type == typeof(RowDefinitionCollection))
                return new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString(s);
            if (type == typeof(ColumnDefinitionCollection))
                return new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString(s);
            // Only the bare name is matched here, ignoring case, against public static fields and
            // then properties, so a prefixed form such as LayoutOptions.Center throws;
            // Xamarin.Forms' LayoutOptionsConverter accepts that form as well.
            if (type == typeof(LayoutOptions) || type == typeof(Keyboard) || type == typeof(IVisual))
                return StaticNamed(type == typeof(IVisual) ? typeof(VisualMarker) : type, s, e);
            // Every brush type gets a solid brush of one colour here; Xamarin.Forms'
            // BrushTypeConverter also reads linear-gradient and radial-gradient text into gradient
            // brushes.
            if (typeof(Brush).IsAssignableFrom(type))
                return new SolidColorBrush(ParseColor(s, e));
            if (type == typeof(BindableProperty))
                return ResolveProperty(s, e);
            if (Conversion.TryTo(s, type, out var converted))
                return converted;
            throw new XamlParseException($"XAML: '{s}' does not read as {type.FullName}", e);
        }

        // "1" is a day, "10:00:00:00" ten days, as TimeSpan's own text; also "d.hh:mm:ss".
        static TimeSpan ParseTimeSpan(string s)
        {
            var parts = s.Split(':');
            if (parts.Length == 4)
                return new TimeSpan(int.Parse(parts[0], Inv), int.Parse(parts[1], Inv), int.Parse(parts[2], Inv), int.Parse(parts[3], Inv));
            return TimeSpan.Parse(s, Inv);
        }

        static double[] Numbers(string s) => s.Split(',').Select(p => double.Parse(p.Trim(), NumberStyles.Float, Inv)).ToArray();

        static Color ParseColor(string s, XElement e)
        {
            var c = Color.Parse(s);
            if (c.IsDefault && !s.Equals("Default", StringComparison.OrdinalIgnoreCase))
                throw new XamlParseException($"\"{s}\" is no colour", e);
            return c;
        }

        static object StaticNamed(Type type, string name, XElement e)
        {
            const BindingFlags F = BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase;
            var field = type.GetField(name, F);
            if (field != null)
                return field.GetValue(null);
            var prop = type.GetProperty(name, F);
            if (prop != null)
                return prop.GetValue(null);
            throw new XamlParseException($"{type.Name} has no value named \"{name}\"", e);
        }

        // Setter.Property / Trigger.Property: a name on the target type of the enclosing style or trigger
        // (or the element that holds the visual states), or Type.Name for an attached property.
        BindableProperty ResolveProperty(string s, XElement e)
        {
            Type owner = null;
            int dot = s.LastIndexOf('.');
            if (dot > 0)
            {
                owner = ResolveTypeName(s.Substring(0, dot), e);
                s = s.Substring(dot + 1);
            }
            for (int i = stack.Count - 1; i >= 0 && owner == null; i--)
            {
                var o = stack[i];
                if (o.GetType().GetProperty("TargetType")?.GetValue(o) is Type target)
                    owner = target;
                else if (o is Element)
                    owner = o.GetType();
            }
            var bp = owner?.GetField(s + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null) as BindableProperty;
            return bp ?? throw new XamlParseException($"XAML: '{owner?.Name}' has no bindable property '{s}'", e);
        }

        // -- markup extensions --------------------------------------------------------------------------------

        sealed class DynamicResourceRef
        {
            public string Key;
        }

        sealed class PendingReference : Exception
        {
            public PendingReference(string name) => Name = name;
            public string Name { get; }
        }

        sealed class Markup
        {
            public string Name;
            public readonly List<KeyValuePair<string, object>> Args = new List<KeyValuePair<string, object>>();
            public object Positional => Args.FirstOrDefault(a => a.Key == null).Value;
            public object Arg(string key) => Args.FirstOrDefault(a => a.Key == key).Value;
        }

        object Value(string raw, XElement e)
        {
            if (raw == null || !raw.StartsWith("{"))
                return raw;
            int i = 0;
            return Evaluate(ParseMarkup(raw, ref i), e);
        }

        static Markup ParseMarkup(string s, ref int i)
        {
            var m = new Markup();
            i++;
            SkipWs(s, ref i);
            int start = i;
            while (i < s.Length && !char.IsWhiteSpace(s[i]) && s[i] != '}' && s[i] != ',')
                i++;
            m.Name = s.Substring(start, i - start);
            while (true)
            {
                SkipWs(s, ref i);
                if (i >= s.Length)
                    throw new FormatException($"Unterminated markup extension: {s}");
                if (s[i] == '}')
                {
                    i++;
                    return m;
                }
                if (s[i] == ',')
                {
                    i++;
                    continue;
                }
                string key = null;
                object value = ReadValue(s, ref i, true);
                if (i < s.Length && s[i] == '=')
                {
                    i++;
                    key = ((string)value).Trim();
                    value = ReadValue(s, ref i, false);
                }
                m.Args.Add(new KeyValuePair<string, object>(key, value));
            }
        }

        // A nested {…}, or text up to ',' or '}' (and '=' when a key may come) with '…' quotes and \ escapes.
        static object ReadValue(string s, ref int i, bool mayBeKey)
        {
            SkipWs(s, ref i);
            if (i < s.Length && s[i] == '{')
                return ParseMarkup(s, ref i);
            var sb = new StringBuilder();
            int keep = 0;
            while (i < s.Length && s[i] != ',' && s[i] != '}' && !(mayBeKey && s[i] == '='))
            {
                char c = s[i];
                if (c == '\'' || c == '"')
                {
                    int end = s.IndexOf(c, i + 1);
                    if (end < 0)
                        throw new FormatException($"Unterminated quote in {s}");
                    sb.Append(s, i + 1, end - i - 1);
                    keep = sb.Length;
                    i = end + 1;
                    continue;
                }
                if (c == '\\' && i + 1 < s.Length)
                    c = s[++i];
                sb.Append(c);
                if (!char.IsWhiteSpace(c))
                    keep = sb.Length;
                i++;
            }
            return sb.ToString(0, keep);
        }

        static void SkipWs(string s, ref int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i]))
                i++;
        }

        object Evaluate(Markup m, XElement e)
        {
            var name = m.Name.Substring(m.Name.IndexOf(':') + 1);
            if (name.EndsWith("Extension"))
                name = name.Substring(0, name.Length - "Extension".Length);
            object Arg(object v) => v is Markup inner ? Evaluate(inner, e) : v;
            string Text(object v) => Arg(v) as string;
            switch (name)
            {
                case "Binding":
                    var binding = new Binding();
                    foreach (var a in m.Args)
                    {
                        if (a.Key == null || a.Key == "Path")
                        {
                            binding.Path = Text(a.Value);
                            continue;
                        }
                        var prop = typeof(Binding).GetProperty(a.Key) ?? throw new XamlParseException($"Binding has no property {a.Key}", e);
                        prop.SetValue(binding, Coerce(Arg(a.Value), prop.PropertyType, e));
                    }
                    return binding;
                case "StaticResource":
                    return FindResource(Text(m.Positional ?? m.Arg("Key")), e);
                case "DynamicResource":
                    return new DynamicResourceRef { Key = Text(m.Positional ?? m.Arg("Key")) };
                case "Static":
                    return StaticMember(Text(m.Positional ?? m.Arg("Member")), e);
                case "Type":
                    var t = Arg(m.Positional ?? m.Arg("TypeName"));
                    return t as Type ?? ResolveTypeName((string)t, e);
                case "Reference":
                    return Reference(Text(m.Positional ?? m.Arg("Name")));
                case "RelativeSource":
                    var at = Arg(m.Arg("AncestorType"));
                    // Only the FindAncestor mode is built here, from AncestorType alone, and any
                    // Mode or AncestorLevel argument is ignored; Xamarin.Forms'
                    // RelativeSourceExtension also yields Self and TemplatedParent sources and
                    // honours AncestorLevel.
                    return new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, at as Type ?? (at is string an ? ResolveTypeName(an, e) : null));
            }
            // Any other extension name throws here, x:Null, x:Array, OnPlatform and OnIdiom among
            // them, while Xamarin.Forms evaluates those.
            throw new XamlParseException($"Markup extension {m.Name} is not supported", e);
        }

        object Reference(string name) => FindName(name) ?? throw new PendingReference(name);

        object FindResource(string key, XElement e)
        {
            for (int i = stack.Count - 1; i >= 0; i--)
            {
                var dict = stack[i] as ResourceDictionary ?? (stack[i] as VisualElement)?.Resources ?? (stack[i] as Application)?.Resources;
                if (dict != null && dict.TryGetValue(key, out var value))
                    return value;
            }
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var app))
                return app;
            throw new XamlParseException($"XAML: no resource with key '{key}'", e);
        }

        object StaticMember(string s, XElement e)
        {
            int dot = s.LastIndexOf('.');
            var type = ResolveTypeName(s.Substring(0, dot), e);
            var name = s.Substring(dot + 1);
            const BindingFlags F = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            var field = type.GetField(name, F);
            if (field != null)
                return field.GetValue(null);
            var prop = type.GetProperty(name, F) ?? throw new XamlParseException($"{type.Name} has no static member {name}", e);
            return prop.GetValue(null);
        }

        // -- types --------------------------------------------------------------------------------------------

        static readonly ConcurrentDictionary<string, Type> types = new ConcurrentDictionary<string, Type>();

        Type ResolveTypeName(string name, XElement e)
        {
            if (name == null)
                throw new XamlParseException("A type name is missing", e);
            int colon = name.IndexOf(':');
            var ns = colon < 0 ? e.GetDefaultNamespace() : e.GetNamespaceOfPrefix(name.Substring(0, colon));
            if (ns == null)
                throw new XamlParseException($"XAML: the prefix of '{name}' is not declared", e);
            return ResolveType(ns.NamespaceName, name.Substring(colon + 1), e);
        }

        Type ResolveType(string ns, string name, XElement e)
        {
            var type = types.GetOrAdd(assembly.FullName + "|" + ns + "|" + name, _ => Lookup(ns, name));
            return type ?? throw new XamlParseException($"XAML: no type '{name}' in '{ns}'", e);
        }

        Type Lookup(string ns, string name)
        {
            if (ns == X2009 || ns == X2006)
                return Type.GetType("System." + name);
            if (ns == FormsNs)
                return Find(typeof(BindableObject).Assembly, name, "Xamarin.Forms", "Xamarin.Forms.Xaml");
            if (ns == ToolkitNs)
            {
                var toolkit = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "Xamarin.CommunityToolkit") ?? TryLoad("Xamarin.CommunityToolkit");
                return toolkit == null ? null : Find(toolkit, name, "Xamarin.CommunityToolkit.UI.Views");
            }
            if (!ns.StartsWith("clr-namespace:"))
                return null;
            var parts = ns.Substring("clr-namespace:".Length).Split(';');
            var full = parts[0].Trim() + "." + name;
            var asmName = parts.Skip(1).Select(p => p.Trim()).FirstOrDefault(p => p.StartsWith("assembly="))?.Substring("assembly=".Length);
            var candidates = new[] { assembly, asmName == null ? null : TryLoad(asmName) }.Concat(AppDomain.CurrentDomain.GetAssemblies());
            return candidates.Where(a => a != null).Select(a => a.GetType(full)).FirstOrDefault(t => t != null) ?? FromReferences(full);
        }

        // The assembly named in the xmlns may be called otherwise here: look through what the calling assembly references.
        Type FromReferences(string full)
        {
            var seen = new HashSet<string>();
            var queue = new Queue<Assembly>(new[] { assembly });
            while (queue.Count > 0)
                foreach (var r in queue.Dequeue().GetReferencedAssemblies().Where(r => seen.Add(r.Name)))
                {
                    var a = TryLoad(r.FullName);
                    var t = a?.GetType(full);
                    if (t != null)
                        return t;
                    if (a != null)
                        queue.Enqueue(a);
                }
            return null;
        }

        static Type Find(Assembly asm, string name, params string[] preferred)
        {
            var found = asm.GetExportedTypes().Where(t => t.Name == name && !t.IsNested).ToList();
            return found.FirstOrDefault(t => preferred.Contains(t.Namespace)) ?? found.FirstOrDefault(t => t.Namespace.StartsWith(preferred[0]));
        }

        static Assembly TryLoad(string name)
        {
            try { return Assembly.Load(name); }
            catch (Exception) { return null; }
        }
    }
}
