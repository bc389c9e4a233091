// Stand-in for Xamarin.Forms: BindingBase, Binding, RelativeBindingSource and the live binding expression.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    /// <summary>
    /// This stub's BindingBase holds only Mode and StringFormat. Xamarin.Forms's BindingBase also
    /// carries FallbackValue and TargetNullValue, so a failed path here falls back to the
    /// property's default value instead.
    /// </summary>
    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
    }

    public sealed class Binding : BindingBase
    {
        public const string SelfPath = ".";

        public Binding() { }

        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null,
            object converterParameter = null, string stringFormat = null, object source = null)
        {
            Path = path;
            Mode = mode;
            Converter = converter;
            ConverterParameter = converterParameter;
            StringFormat = stringFormat;
            Source = source;
        }

        public string Path { get; set; } = SelfPath;
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }
    }

    /// <summary>
    /// This stub offers only FindAncestor. Xamarin.Forms's RelativeBindingSourceMode also has Self,
    /// TemplatedParent and FindAncestorBindingContext.
    /// </summary>
    public enum RelativeBindingSourceMode { FindAncestor }

    // The nearest ancestor of AncestorType.
    public sealed class RelativeBindingSource
    {
        /// <summary>
        /// The mode argument is dropped, and there is no AncestorLevel, so the nearest match always
        /// wins. Xamarin.Forms's RelativeBindingSource keeps Mode and AncestorLevel as properties.
        /// </summary>
        public RelativeBindingSource(RelativeBindingSourceMode mode, Type ancestorType = null) => AncestorType = ancestorType;

        public Type AncestorType { get; }
    }

    // One applied binding: follows the path from its source, listening to INotifyPropertyChanged on every step.
    internal sealed class BindingExpression
    {
        readonly BindableObject _target;
        readonly Binding _binding;
        readonly Type _targetType;
        readonly Action<object> _sink;
        readonly string[] _parts;
        readonly List<(INotifyPropertyChanged obj, PropertyChangedEventHandler handler)> _subs = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        object _leafOwner;
        string _leafName;
        bool _detached;

        public BindingExpression(BindableObject target, Binding binding, Type targetType, BindingMode defaultMode, Action<object> sink, bool forBindingContext)
        {
            _target = target;
            _binding = binding;
            _targetType = targetType;
            _sink = sink;
            ForBindingContext = forBindingContext;
            Mode = binding.Mode == BindingMode.Default ? defaultMode : binding.Mode;
            var path = (binding.Path ?? "").Trim();
            _parts = path == "" || path == "." ? new string[0] : path.Split('.').Select(p => p.Trim()).ToArray();
        }

        public BindableProperty Property;
        public BindingMode Mode { get; }
        public bool ForBindingContext { get; }
        public bool Applying { get; private set; }
        public bool UsesContext => _binding.Source == null;
        public bool UsesTree => _binding.Source is RelativeBindingSource;

        object ResolveSource()
        {
            var src = _binding.Source;
            if (src == null) return ForBindingContext ? _target.InheritedContext : _target.BindingContext;
            if (!(src is RelativeBindingSource rel)) return src;
            for (var e = (_target as Element)?.Parent; e != null; e = e.Parent)
                if (rel.AncestorType == null || rel.AncestorType.IsInstanceOfType(e)) return e;
            return null;
        }

        public void Apply()
        {
            if (_detached) return;
            Unsubscribe();
            object current = ResolveSource();
            bool ok = current != null || _parts.Length == 0 && _binding.Source == null;
            _leafOwner = null;
            _leafName = null;
            for (int i = 0; ok && i < _parts.Length; i++)
            {
                if (current == null) { ok = false; break; }
                Subscribe(current, _parts[i]);
                if (i == _parts.Length - 1) { _leafOwner = current; _leafName = _parts[i]; }
                ok = TryGet(current, _parts[i], out current);
            }
            object value;
            if (!ok) value = Property?.DefaultValue;
            else
            {
                value = current;
                if (_binding.Converter != null)
                    value = _binding.Converter.Convert(value, _targetType, _binding.ConverterParameter, CultureInfo.CurrentUICulture);
                if (_binding.StringFormat != null && (_targetType == typeof(string) || _targetType == typeof(object)))
                    value = string.Format(CultureInfo.CurrentCulture, _binding.StringFormat, value);
            }
            if (!Conversion.TryTo(value, _targetType, out value)) return;
            Applying = true;
            try { _sink(value); }
            finally { Applying = false; }
        }

        // TwoWay: the target changed by itself; write the value back to the source's last property.
        public void PushBack(object value)
        {
            if (_detached || Mode != BindingMode.TwoWay) return;
            if (_leafOwner == null || _leafName == null) return;
            var prop = Prop(_leafOwner.GetType(), _leafName);
            if (prop == null || !prop.CanWrite || prop.GetIndexParameters().Length > 0) return;
            if (_binding.Converter != null)
                value = _binding.Converter.ConvertBack(value, prop.PropertyType, _binding.ConverterParameter, CultureInfo.CurrentUICulture);
            if (!Conversion.TryTo(value, prop.PropertyType, out value)) return;
            if (Equals(prop.GetValue(_leafOwner), value)) return;
            Applying = true;
            try { prop.SetValue(_leafOwner, value); }
            finally { Applying = false; }
        }

        void Subscribe(object obj, string name)
        {
            if (!(obj is INotifyPropertyChanged npc)) return;
            PropertyChangedEventHandler h = (s, e) =>
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name) Apply();
            };
            npc.PropertyChanged += h;
            _subs.Add((npc, h));
        }

        void Unsubscribe()
        {
            foreach (var (obj, handler) in _subs) obj.PropertyChanged -= handler;
            _subs.Clear();
        }

        public void Detach()
        {
            _detached = true;
            Unsubscribe();
        }

        static readonly ConcurrentDictionary<(Type, string), PropertyInfo> Props = new ConcurrentDictionary<(Type, string), PropertyInfo>();

        // The most derived public property of that name (a `new` property hides its base's).
        internal static PropertyInfo Prop(Type type, string name) => Props.GetOrAdd((type, name), k =>
            k.Item1.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.Name == k.Item2 && p.GetIndexParameters().Length == 0)
                .OrderByDescending(p => Depth(p.DeclaringType)).FirstOrDefault());

        static int Depth(Type t) { int d = 0; for (; t != null; t = t.BaseType) d++; return d; }

        // Reads one step of a path: "Name", "Name[index]" or "[index]".
        internal static bool TryGet(object obj, string part, out object value)
        {
            value = null;
            if (obj == null) return false;
            string index = null;
            int b = part.IndexOf('[');
            if (b >= 0) { index = part.Substring(b + 1).TrimEnd(']'); part = part.Substring(0, b); }
            if (part != "")
            {
                var p = Prop(obj.GetType(), part);
                if (p == null) return false;
                obj = p.GetValue(obj);
            }
            if (index == null) { value = obj; return true; }
            if (obj == null) return false;
            if (obj is System.Collections.IList list && int.TryParse(index, out var i))
            {
                if (i < 0 || i >= list.Count) return false;
                value = list[i];
                return true;
            }
            foreach (var ip in obj.GetType().GetProperties().Where(x => x.GetIndexParameters().Length == 1))
                if (Conversion.TryTo(index, ip.GetIndexParameters()[0].ParameterType, out var key))
                {
                    try { value = ip.GetValue(obj, new[] { key }); return true; } catch (Exception) { }
                }
            return false;
        }

        // A one-shot read of a binding against an object (Picker.ItemDisplayBinding).
        internal static object Evaluate(BindingBase binding, object source)
        {
            if (!(binding is Binding b)) return source;
            object current = source;
            var path = (b.Path ?? "").Trim();
            if (path != "" && path != ".")
                foreach (var part in path.Split('.'))
                    if (!TryGet(current, part.Trim(), out current)) return null;
            if (b.Converter != null) current = b.Converter.Convert(current, typeof(string), b.ConverterParameter, CultureInfo.CurrentUICulture);
            if (b.StringFormat != null) current = string.Format(CultureInfo.CurrentCulture, b.StringFormat, current);
            return current;
        }
    }
}
