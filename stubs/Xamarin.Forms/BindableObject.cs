// Stand-in for Xamarin.Forms: BindableProperty, BindableObject and their value store.
// A property's value is the top of its layers: trigger setters > local value (or binding) > style setters > default.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    /// <summary>
    /// Only three modes exist in this stub, while Xamarin.Forms also has OneWayToSource and
    /// OneTime.
    /// </summary>
    public enum BindingMode { Default, TwoWay, OneWay }

    public sealed class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate object CoerceValueDelegate(BindableObject bindable, object value);
        public delegate object CreateDefaultValueDelegate(BindableObject bindable);

        BindableProperty(string name, Type returnType, Type declaringType, object defaultValue, BindingMode mode,
            BindingPropertyChangedDelegate changed, CoerceValueDelegate coerce, CreateDefaultValueDelegate creator)
        {
            PropertyName = name;
            ReturnType = returnType;
            DeclaringType = declaringType;
            if (defaultValue == null && returnType.IsValueType && Nullable.GetUnderlyingType(returnType) == null)
                defaultValue = Activator.CreateInstance(returnType);
            DefaultValue = defaultValue;
            DefaultBindingMode = mode == BindingMode.Default ? BindingMode.OneWay : mode;
            Changed = changed; Coerce = coerce; DefaultCreator = creator;
        }

        public string PropertyName { get; }
        public Type ReturnType { get; }
        public Type DeclaringType { get; }
        public object DefaultValue { get; }
        public BindingMode DefaultBindingMode { get; }
        internal readonly BindingPropertyChangedDelegate Changed;
        internal readonly CoerceValueDelegate Coerce;
        internal readonly CreateDefaultValueDelegate DefaultCreator;

        /// <summary>
        /// No validateValue or propertyChanging callback is taken here, so every value that
        /// converts is accepted, unlike Xamarin.Forms, where a failing validateValue makes SetValue
        /// throw. Positional arguments after the binding mode also line up differently: here
        /// propertyChanged comes sixth, where Xamarin.Forms puts validateValue.
        /// </summary>
        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, BindingPropertyChangedDelegate propertyChanged = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, propertyChanged, coerceValue, defaultValueCreator);

        /// <summary>
        /// The attached form takes no coerceValue here, so attached properties are never coerced,
        /// while Xamarin.Forms accepts one.
        /// </summary>
        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue,
            BindingMode defaultBindingMode = BindingMode.OneWay, BindingPropertyChangedDelegate propertyChanged = null,
            CreateDefaultValueDelegate defaultValueCreator = null)
            => Create(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, propertyChanged, null, defaultValueCreator);

        public override string ToString() => DeclaringType.Name + "." + PropertyName;
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create(nameof(BindingContext), typeof(object),
            typeof(BindableObject), null, propertyChanged: (b, o, n) => b.BindingContextChangedCore());

        // rank: 0 style, 1 local (value, binding or dynamic resource), 2 trigger
        internal sealed class Layer { public object Owner; public int Rank; public object Value; public BindingExpression Binding; public string DynamicKey; }
        internal sealed class Slot { public readonly List<Layer> Layers = new List<Layer>(); public object Value; public bool HasDefault; }

        readonly Dictionary<BindableProperty, Slot> _slots = new Dictionary<BindableProperty, Slot>();
        internal readonly List<BindingExpression> Expressions = new List<BindingExpression>();
        object _inheritedContext;
        BindableProperty _pushing;

        /// <summary>
        /// Only PropertyChanged exists here; Xamarin.Forms also raises PropertyChanging before each
        /// value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public object BindingContext
        {
            get => GetValue(BindingContextProperty);
            set => SetValue(BindingContextProperty, value);
        }

        public object GetValue(BindableProperty property)
        {
            if (property == null) throw new ArgumentNullException(nameof(property));
            if (_slots.TryGetValue(property, out var slot) && (slot.Layers.Count > 0 || slot.HasDefault)) return slot.Value;
            if (property == BindingContextProperty) return _inheritedContext;
            if (property.DefaultCreator != null)
            {
                slot = SlotOf(property);
                slot.Value = property.DefaultCreator(this);
                slot.HasDefault = true;
                if (this is Element el) el.OwnedValueChanged(property, null, slot.Value);
                return slot.Value;
            }
            return property.DefaultValue;
        }

        public void SetValue(BindableProperty property, object value)
        {
            if (property == null) throw new ArgumentNullException(nameof(property));
            var slot = SlotOf(property);
            var local = slot.Layers.FirstOrDefault(l => l.Rank == 1);
            if (local?.Binding != null && local.Binding.Mode != BindingMode.TwoWay)
            {
                RemoveExpression(local.Binding);
                local.Binding = null;
            }
            if (local != null) local.DynamicKey = null;
            _pushing = property;
            try { SetLayer(property, null, 1, value); }
            finally { _pushing = null; }
            local = slot.Layers.FirstOrDefault(l => l.Rank == 1);
            if (local?.Binding != null && !local.Binding.Applying) local.Binding.PushBack(local.Value);
        }

        public void ClearValue(BindableProperty property)
        {
            RemoveBinding(property);
            ClearLayer(property, null);
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            if (targetProperty == null) throw new ArgumentNullException(nameof(targetProperty));
            if (binding == null) throw new ArgumentNullException(nameof(binding));
            RemoveBinding(targetProperty);
            var layer = LayerOf(targetProperty, null, 1);
            layer.DynamicKey = null;
            layer.Binding = new BindingExpression(this, (Binding)binding, targetProperty.ReturnType, targetProperty.DefaultBindingMode,
                v => SetLayer(targetProperty, null, 1, v), targetProperty == BindingContextProperty)
            { Property = targetProperty };
            AddExpression(layer.Binding);
        }

        public void RemoveBinding(BindableProperty property)
        {
            if (!_slots.TryGetValue(property, out var slot)) return;
            var local = slot.Layers.FirstOrDefault(l => l.Rank == 1);
            if (local?.Binding == null) return;
            RemoveExpression(local.Binding);
            local.Binding = null;
        }

        public static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            if (bindable == null) return;
            if (bindable._slots.TryGetValue(BindingContextProperty, out var slot) && slot.Layers.Count > 0)
            {
                if (slot.Layers.Any(l => l.Binding != null && l.Binding.ForBindingContext)) { bindable._inheritedContext = value; bindable.ReapplyContextBindings(); }
                return;
            }
            if (ReferenceEquals(bindable._inheritedContext, value)) return;
            bindable._inheritedContext = value;
            bindable.OnPropertyChanged(nameof(BindingContext));
            bindable.BindingContextChangedCore();
        }

        void ReapplyContextBindings()
        {
            foreach (var e in Expressions.ToArray()) if (e.ForBindingContext) e.Apply();
        }

        internal object InheritedContext => _inheritedContext;

        void BindingContextChangedCore()
        {
            foreach (var e in Expressions.ToArray()) if (!e.ForBindingContext && e.UsesContext) e.Apply();
            OnBindingContextChanged();
        }

        protected virtual void OnBindingContextChanged() { }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        // ---- the layered store (used by bindings, styles, triggers and dynamic resources) ----

        Slot SlotOf(BindableProperty p)
        {
            if (!_slots.TryGetValue(p, out var slot))
            {
                slot = new Slot();
                slot.Value = p == BindingContextProperty ? _inheritedContext : p.DefaultValue;
                _slots[p] = slot;
            }
            return slot;
        }

        Layer LayerOf(BindableProperty p, object owner, int rank)
        {
            var slot = SlotOf(p);
            var layer = slot.Layers.FirstOrDefault(l => l.Rank == rank && Equals(l.Owner, owner));
            if (layer == null)
            {
                layer = new Layer { Owner = owner, Rank = rank, Value = NoValue };
                slot.Layers.Add(layer);
            }
            return layer;
        }

        internal static readonly object NoValue = new object();

        internal void SetLayer(BindableProperty p, object owner, int rank, object value)
        {
            if (!Conversion.TryTo(value, p.ReturnType, out var converted))
                throw new ArgumentException($"Value of type {value?.GetType().Name} cannot be converted to {p.ReturnType.Name} for {p}");
            if (p.Coerce != null) converted = p.Coerce(this, converted);
            LayerOf(p, owner, rank).Value = converted;
            Recompute(p);
        }

        internal void SetLayerBinding(BindableProperty p, object owner, int rank, BindingBase binding)
        {
            var layer = LayerOf(p, owner, rank);
            if (layer.Binding != null) RemoveExpression(layer.Binding);
            layer.Binding = new BindingExpression(this, (Binding)binding, p.ReturnType, p.DefaultBindingMode,
                v => SetLayer(p, owner, rank, v), false) { Property = p };
            AddExpression(layer.Binding);
        }

        internal void ClearLayer(BindableProperty p, object owner)
        {
            if (!_slots.TryGetValue(p, out var slot)) return;
            var layer = slot.Layers.FirstOrDefault(l => Equals(l.Owner, owner) && (owner != null || l.Rank == 1));
            if (layer == null) return;
            if (layer.Binding != null) RemoveExpression(layer.Binding);
            slot.Layers.Remove(layer);
            Recompute(p);
        }

        internal void SetDynamicKey(BindableProperty p, string key)
        {
            RemoveBinding(p);
            LayerOf(p, null, 1).DynamicKey = key;
            ResolveDynamic(p, key);
        }

        internal void ResolveDynamicResources()
        {
            foreach (var kv in _slots.ToArray())
                foreach (var l in kv.Value.Layers.ToArray())
                    if (l.DynamicKey != null) ResolveDynamic(kv.Key, l.DynamicKey);
        }

        void ResolveDynamic(BindableProperty p, string key)
        {
            if (this is Element e && e.TryFindResource(key, out var value)) SetLayer(p, null, 1, value);
        }

        void Recompute(BindableProperty p)
        {
            var slot = SlotOf(p);
            Layer top = null;
            foreach (var l in slot.Layers)
                if (l.Value != NoValue && (top == null || l.Rank >= top.Rank)) top = l;
            object newValue;
            if (top != null) newValue = top.Value;
            else if (p == BindingContextProperty) newValue = _inheritedContext;
            else if (p.DefaultCreator != null) { newValue = p.DefaultCreator(this); slot.HasDefault = true; }
            else newValue = p.DefaultValue;
            var old = slot.Value;
            if (Equals(old, newValue)) return;
            slot.Value = newValue;
            // As Xamarin.Forms does, a value set on the target reaches a two-way binding's source before anyone hears of the change.
            if (p == _pushing && top?.Rank == 1 && top.Binding != null && !top.Binding.Applying) top.Binding.PushBack(newValue);
            if (this is Element el) el.OwnedValueChanged(p, old, newValue);
            OnPropertyChanged(p.PropertyName);
            p.Changed?.Invoke(this, old, newValue);
        }

        internal void AddExpression(BindingExpression e)
        {
            Expressions.Add(e);
            e.Apply();
        }

        internal void RemoveExpression(BindingExpression e)
        {
            e.Detach();
            Expressions.Remove(e);
        }
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path,
            BindingMode mode = BindingMode.Default, IValueConverter converter = null, string stringFormat = null)
            => self.SetBinding(targetProperty, new Binding(path, mode, converter, stringFormat: stringFormat));
    }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    // Converts values to a property's type the way bindings and setters need it.
    internal static class Conversion
    {
        public static bool TryTo(object value, Type type, out object result)
        {
            result = value;
            if (value == null)
            {
                if (type.IsValueType && Nullable.GetUnderlyingType(type) == null) result = Activator.CreateInstance(type);
                return true;
            }
            if (type.IsInstanceOfType(value)) return true;
            var u = Nullable.GetUnderlyingType(type) ?? type;
            if (u.IsInstanceOfType(value)) return true;
            try
            {
                if (u == typeof(string)) { result = value is IConvertible c ? c.ToString(CultureInfo.InvariantCulture) : value.ToString(); return true; }
                if (u.IsEnum)
                {
                    if (value is string s) { result = Enum.Parse(u, s, true); return true; }
                    if (value is IConvertible) { result = Enum.ToObject(u, value); return true; }
                }
                var op = Implicit(u, value.GetType());
                if (op != null) { result = op.Invoke(null, new[] { value }); return true; }
                if (value is string str && u == typeof(Color)) { result = Color.Parse(str); return true; }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(u))
                {
                    result = System.Convert.ChangeType(value, u, CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (Exception) { }
            result = null;
            return false;
        }

        static MethodInfo Implicit(Type to, Type from)
        {
            foreach (var t in new[] { to, from })
                foreach (var m in t.GetMethods(BindingFlags.Public | BindingFlags.Static))
                    if (m.Name == "op_Implicit" && m.ReturnType == to && m.GetParameters()[0].ParameterType.IsAssignableFrom(from))
                        return m;
            return null;
        }

        // Equality as triggers need it: the expected value is converted to the actual value's type first.
        public static bool Matches(object actual, object expected)
        {
            if (Equals(actual, expected)) return true;
            if (actual == null || expected == null) return false;
            return TryTo(expected, actual.GetType(), out var c) && Equals(actual, c);
        }
    }
}
