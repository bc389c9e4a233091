// Stand-in for Xamarin.Forms.Xaml's XAML reader: builds an element tree by reflection from a .xaml embedded in
// the x:Class's assembly (elements, attributes, property elements, content and attached properties, x:Name into
// name scopes, x:Key resources, DataTemplates built on each use, event handlers of the root object).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    sealed partial class XamlLoader
    {
        internal const string FormsNs = "http://xamarin.com/schemas/2014/forms";
        internal const string ToolkitNs = "http://xamarin.com/schemas/2020/toolkit";
        internal const string X2009 = "http://schemas.microsoft.com/winfx/2009/xaml";
        const string X2006 = "http://schemas.microsoft.com/winfx/2006/xaml";

        static readonly ConcurrentDictionary<Assembly, Dictionary<string, string>> sources = new ConcurrentDictionary<Assembly, Dictionary<string, string>>();

        readonly object root;
        readonly Assembly assembly;
        readonly XamlLoader parent;
        readonly INameScope names = new NameScope();
        readonly Dictionary<string, object> named = new Dictionary<string, object>();
        List<object> stack;
        readonly List<Action> deferred = new List<Action>();

        XamlLoader(object root, Assembly assembly, XamlLoader parent, List<object> stack)
        {
            this.root = root;
            this.assembly = assembly;
            this.parent = parent;
            this.stack = stack;
        }

        internal static void Load(object view, Type callingType)
        {
            // This stub finds a type's XAML only by matching the x:Class of every embedded .xaml
            // resource, while Xamarin.Forms first looks the resource up through the assembly's
            // XamlResourceId attributes.
            var all = sources.GetOrAdd(callingType.Assembly, ReadSources);
            if (!all.TryGetValue(callingType.FullName, out var xml))
                throw new XamlParseException($"XAML: {callingType.FullName} has no embedded .xaml file", null);
            var doc = XDocument.Parse(xml, LoadOptions.SetLineInfo);
            var loader = new XamlLoader(view, callingType.Assembly, null, new List<object>());
            if (view is BindableObject bindable)
                NameScope.SetNameScope(bindable, loader.names);
            loader.Fill(doc.Root, view);
            loader.RunDeferred();
        }

        static Dictionary<string, string> ReadSources(Assembly asm)
        {
            var found = new Dictionary<string, string>();
            foreach (var name in asm.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
            {
                using var reader = new StreamReader(asm.GetManifestResourceStream(name));
                var text = reader.ReadToEnd();
                try
                {
                    using var xr = XmlReader.Create(new StringReader(text));
                    xr.MoveToContent();
                    var cls = xr.GetAttribute("Class", X2009) ?? xr.GetAttribute("Class", X2006);
                    if (cls != null)
                        found[cls] = text;
                }
                catch (XmlException) { }
            }
            return found;
        }

        void RunDeferred()
        {
            foreach (var action in deferred.ToList())
                action();
            deferred.Clear();
        }

        static bool IsX(XNamespace ns) => ns == X2009 || ns == X2006;

        // -- names --------------------------------------------------------------------------------------------

        void Register(string name, object value, IXmlLineInfo line)
        {
            if (named.ContainsKey(name))
                throw new XamlParseException($"XAML: the name '{name}' is used twice", line);
            named[name] = value;
            names.RegisterName(name, value);
        }

        internal object FindName(string name)
        {
            for (var l = this; l != null; l = l.parent)
                if (l.named.TryGetValue(name, out var v))
                    return v;
            return null;
        }

        // -- elements -----------------------------------------------------------------------------------------

        internal object Create(XElement e)
        {
            try
            {
                if (IsX(e.Name.Namespace))
                    return CreateX(e);
                if (e.Name.NamespaceName == FormsNs && e.Name.LocalName == "OnPlatform")
                    return OnPlatform(e);
                var type = ResolveType(e.Name.NamespaceName, e.Name.LocalName, e);
                if (type == typeof(DataTemplate))
                    return CreateTemplate(e);
                if (!e.HasElements && !string.IsNullOrWhiteSpace(e.Value) && (type.IsValueType || ContentPropertyName(type) == null))
                    return ConvertFrom(e.Value.Trim(), type, e);
                var obj = Activator.CreateInstance(type);
                Fill(e, obj);
                return obj;
            }
            catch (Exception ex) when (!(ex is XamlParseException) && !(ex is PendingReference))
            {
                throw new XamlParseException(ex.Message, e, ex);
            }
        }

        // x:String and the like: the element's text as that type.
        object CreateX(XElement e)
        {
            var type = ResolveType(X2009, e.Name.LocalName, e);
            return type == typeof(string) ? e.Value : ConvertFrom(e.Value.Trim(), type, e);
        }

        object CreateTemplate(XElement e)
        {
            var content = e.Elements().SingleOrDefault();
            var captured = stack.ToList();
            return new DataTemplate(() =>
            {
                if (content == null)
                    return null;
                var instance = new XamlLoader(root, assembly, this, captured.ToList());
                var view = instance.Create(content);
                if (view is BindableObject bindable)
                    NameScope.SetNameScope(bindable, instance.names);
                instance.RunDeferred();
                return view;
            });
        }

        object OnPlatform(XElement e)
        {
            var type = ResolveTypeName((string)e.Attribute(XName.Get("TypeArguments", X2009)), e);
            foreach (var on in e.Elements().Where(c => c.Name.LocalName == "On"))
            {
                var platforms = ((string)on.Attribute("Platform") ?? "").Split(',').Select(p => p.Trim());
                if (platforms.Contains(Device.RuntimePlatform))
                    return Coerce(Value((string)on.Attribute("Value"), on), type, on);
            }
            var fallback = e.Attribute("Default");
            return fallback != null ? Coerce(Value(fallback.Value, e), type, e) : NoValue.Instance;
        }

        // Applies x:Name, attributes and children of e onto obj.
        void Fill(XElement e, object obj)
        {
            stack.Add(obj);
            try
            {
                var name = e.Attribute(XName.Get("Name", X2009)) ?? e.Attribute(XName.Get("Name", X2006));
                if (name != null)
                {
                    Register(name.Value, obj, e);
                    var nameProp = obj.GetType().GetProperty("Name", typeof(string));
                    if (!(obj is Element) && nameProp?.SetMethod?.IsPublic == true)
                        nameProp.SetValue(obj, name.Value);
                }
                foreach (var a in e.Attributes())
                {
                    if (a.IsNamespaceDeclaration || IsX(a.Name.Namespace))
                        continue;
                    if (a.Name.Namespace != XNamespace.None && !a.Name.LocalName.Contains('.'))
                        continue; // design-time and compatibility attributes
                    SetAttribute(obj, a, e);
                }
                var content = new List<XElement>();
                foreach (var child in e.Elements())
                {
                    if (!IsX(child.Name.Namespace) && child.Name.LocalName.Contains('.'))
                        SetPropertyElement(obj, child);
                    else
                        content.Add(child);
                }
                if (content.Count > 0)
                    SetContent(obj, content, e);
                else if (!e.HasElements && !string.IsNullOrWhiteSpace(e.Value))
                {
                    var cp = ContentPropertyName(obj.GetType());
                    if (cp == null)
                        throw new XamlParseException($"{obj.GetType().Name} takes no text content", e);
                    Assign(obj, FindMember(obj, null, cp, e), e.Value.Trim(), e);
                }
                ConvertSetterValue(obj, e);
            }
            finally
            {
                stack.RemoveAt(stack.Count - 1);
            }
        }

        // Setter.Value (and a property Trigger's Value) given as text takes the type of its Property.
        void ConvertSetterValue(object obj, XElement e)
        {
            var type = obj.GetType();
            var prop = type.GetProperty("Property");
            var value = type.GetProperty("Value");
            if (prop?.PropertyType == typeof(BindableProperty) && value?.PropertyType == typeof(object) && value.CanWrite
                && prop.GetValue(obj) is BindableProperty bp && value.GetValue(obj) is string s && bp.ReturnType != typeof(string) && bp.ReturnType != typeof(object))
                value.SetValue(obj, ConvertFrom(s, bp.ReturnType, e));
        }

        void SetAttribute(object obj, XAttribute a, XElement e)
        {
            var local = a.Name.LocalName;
            Member member;
            int dot = local.LastIndexOf('.');
            if (dot > 0)
            {
                var ns = a.Name.Namespace == XNamespace.None ? e.GetDefaultNamespace().NamespaceName : a.Name.NamespaceName;
                member = FindMember(obj, ResolveType(ns, local.Substring(0, dot), e), local.Substring(dot + 1), e);
            }
            else
                member = FindMember(obj, null, local, e);

            if (member.Event != null)
            {
                WireEvent(obj, member.Event, a.Value, e);
                return;
            }
            var snapshot = stack.ToList();
            void Apply()
            {
                var saved = stack;
                stack = snapshot;
                try { Assign(obj, member, Value(a.Value, e), e); }
                finally { stack = saved; }
            }
            try
            {
                Apply();
            }
            catch (PendingReference)
            {
                deferred.Add(() =>
                {
                    try { Apply(); }
                    catch (PendingReference p) { throw new XamlParseException($"XAML: no element named '{p.Name}'", e); }
                });
            }
            catch (Exception ex) when (!(ex is XamlParseException))
            {
                throw new XamlParseException($"XAML: could not set '{local}': {ex.Message}", e, ex);
            }
        }

        void WireEvent(object obj, EventInfo ev, string handler, XElement e)
        {
            for (var t = root.GetType(); t != null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == handler))
                {
                    var d = Delegate.CreateDelegate(ev.EventHandlerType, root, m, false);
                    if (d != null)
                    {
                        ev.AddEventHandler(obj, d);
                        return;
                    }
                }
            throw new XamlParseException($"XAML: {root.GetType().FullName} has no method {handler} that fits {ev.Name}", e);
        }

        void SetPropertyElement(object obj, XElement p)
        {
            var local = p.Name.LocalName;
            int dot = local.LastIndexOf('.');
            var owner = ResolveType(p.Name.NamespaceName, local.Substring(0, dot), p);
            var member = FindMember(obj, owner.IsInstanceOfType(obj) ? null : owner, local.Substring(dot + 1), p);
            var elements = p.Elements().ToList();
            if (elements.Count == 0)
            {
                if (!string.IsNullOrWhiteSpace(p.Value))
                    Assign(obj, member, p.Value.Trim(), p);
                return;
            }
            SetMany(obj, member, elements, p);
        }

        void SetContent(object obj, List<XElement> elements, XElement e)
        {
            if (obj is ResourceDictionary rd)
            {
                foreach (var el in elements)
                    AddResource(rd, el);
                return;
            }
            var cp = ContentPropertyName(obj.GetType());
            if (cp != null)
                SetMany(obj, FindMember(obj, null, cp, e), elements, e);
            else if (AddMethod(obj) != null)
                foreach (var el in elements)
                    Add(obj, Create(el), el);
            else
                throw new XamlParseException($"{obj.GetType().Name} has no content property", e);
        }

        // One element assignable to the member's type is set; otherwise the elements go into the collection it holds.
        void SetMany(object obj, Member member, List<XElement> elements, XElement e)
        {
            if (elements.Count == 1 && SetsWhole(elements[0], member.Type))
            {
                var value = Create(elements[0]);
                if (!(value is NoValue))
                    Assign(obj, member, value, elements[0]);
                return;
            }
            var current = member.Get(obj);
            if (current is ResourceDictionary rd)
            {
                stack.Add(rd);
                try { foreach (var el in elements) AddResource(rd, el); }
                finally { stack.RemoveAt(stack.Count - 1); }
            }
            else if (current != null && AddMethod(current) != null)
            {
                foreach (var el in elements)
                    Add(current, Create(el), el);
            }
            else if (elements.Count == 1)
                Assign(obj, member, Create(elements[0]), elements[0]);
            else
                throw new XamlParseException($"Property {member.Name} takes one value", e);
        }

        bool SetsWhole(XElement el, Type target)
        {
            if (IsX(el.Name.Namespace) || el.Name.LocalName == "OnPlatform" || target == typeof(object))
                return true;
            var t = ResolveType(el.Name.NamespaceName, el.Name.LocalName, el);
            return target.IsAssignableFrom(t) || typeof(BindingBase).IsAssignableFrom(t) || t.IsValueType
                || (t == typeof(DataTemplate) && typeof(DataTemplate).IsAssignableFrom(target));
        }

        void AddResource(ResourceDictionary rd, XElement el)
        {
            var key = (string)el.Attribute(XName.Get("Key", X2009)) ?? (string)el.Attribute(XName.Get("Key", X2006));
            var value = Create(el);
            if (key != null)
                rd.Add(key, value);
            else if (value is Style style)
                rd.Add(style);
            else
                throw new XamlParseException("XAML: a resource other than a Style has no x:Key", el);
        }

        static MethodInfo AddMethod(object collection, Type item = null)
        {
            var t = collection.GetType();
            return t.GetMethods().Concat(t.GetInterfaces().SelectMany(i => i.GetMethods()))
                .FirstOrDefault(m => m.Name == "Add" && m.GetParameters().Length == 1 && (item == null || m.GetParameters()[0].ParameterType.IsAssignableFrom(item)));
        }

        static void Add(object collection, object item, XElement el)
        {
            var add = AddMethod(collection, item?.GetType() ?? typeof(object))
                ?? throw new XamlParseException($"Cannot add {item?.GetType().Name} to {collection.GetType().Name}", el);
            add.Invoke(collection, new[] { item });
        }

        static string ContentPropertyName(Type type) => type.GetCustomAttribute<ContentPropertyAttribute>(true)?.Name;

        internal sealed class NoValue
        {
            internal static readonly NoValue Instance = new NoValue();
        }
    }
}
