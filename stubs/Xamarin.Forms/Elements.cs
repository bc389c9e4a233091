// Stand-in for Xamarin.Forms: Element, VisualElement, View, resources, name scopes and behaviors.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    // A list that tells its owner when items come and go.
    internal class HookList<T> : Collection<T>
    {
        readonly Action<T> _added, _removed;
        public HookList(Action<T> added, Action<T> removed) { _added = added; _removed = removed; }
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); _added?.Invoke(item); }
        protected override void SetItem(int index, T item) { var old = this[index]; base.SetItem(index, item); _removed?.Invoke(old); _added?.Invoke(item); }
        protected override void RemoveItem(int index) { var old = this[index]; base.RemoveItem(index); _removed?.Invoke(old); }
        protected override void ClearItems() { var old = this.ToList(); base.ClearItems(); foreach (var o in old) _removed?.Invoke(o); }
    }

    public abstract class Element : BindableObject
    {
        readonly List<Element> _logical = new List<Element>();
        readonly List<Element> _owned = new List<Element>();
        Element _parent;

        public Element Parent
        {
            get => _parent;
            set
            {
                if (_parent == value) return;
                _parent = value;
                if (value != null) SetInheritedBindingContext(this, value.BindingContext);
                TreeChanged();
                OnParentSet();
            }
        }

        public string StyleId { get; set; }

        // The elements this one holds (layout children, content, item views, pages of a stack…).
        public IReadOnlyList<Element> LogicalChildren => _logical;

        protected virtual void OnParentSet() { }

        // Stand-in hook: controls of the other stand-ins (toolkit) add and remove their logical children here.
        protected void AddLogicalChild(Element child) => InsertLogicalChild(_logical.Count, child);

        protected void InsertLogicalChild(int index, Element child)
        {
            if (child == null || _logical.Contains(child)) return;
            _logical.Insert(Math.Min(index, _logical.Count), child);
            child.Parent = this;
        }

        protected void RemoveLogicalChild(Element child)
        {
            if (child == null || !_logical.Remove(child)) return;
            if (child.Parent == this) child.Parent = null;
        }

        // A Content property changed: the old content leaves the logical children, the new one joins them.
        protected static void ContentChanged(BindableObject owner, object oldValue, object newValue)
        {
            var e = (Element)owner;
            e.RemoveLogicalChild(oldValue as Element);
            e.AddLogicalChild(newValue as Element);
        }

        internal void AddLogical(Element child) => AddLogicalChild(child);
        internal void InsertLogical(int index, Element child) => InsertLogicalChild(index, child);
        internal void RemoveLogical(Element child) => RemoveLogicalChild(child);

        // Non-visual elements that follow this one's binding context and resources (gestures, image sources, spans…).
        internal void Own(Element child)
        {
            if (child == null || _owned.Contains(child)) return;
            _owned.Add(child);
            child.Parent = this;
        }

        internal void Disown(Element child)
        {
            if (child == null || !_owned.Remove(child)) return;
            if (child.Parent == this) child.Parent = null;
        }

        internal void OwnedValueChanged(BindableProperty p, object oldValue, object newValue)
        {
            if (p == BindingContextProperty || typeof(VisualElement).IsAssignableFrom(p.ReturnType) || !typeof(Element).IsAssignableFrom(p.ReturnType)) return;
            if (oldValue is Element o) Disown(o);
            if (newValue is Element n && n.Parent == null) Own(n);
        }

        protected override void OnBindingContextChanged()
        {
            var bc = BindingContext;
            foreach (var c in _logical.ToArray()) SetInheritedBindingContext(c, bc);
            foreach (var c in _owned.ToArray()) SetInheritedBindingContext(c, bc);
            base.OnBindingContextChanged();
        }

        // The ancestors changed: styles, dynamic resources and relative bindings are looked up again.
        internal void TreeChanged()
        {
            OnTreeChanged();
            foreach (var e in Expressions.ToArray()) if (e.UsesTree) e.Apply();
            ResolveDynamicResources();
            foreach (var c in _logical.ToArray()) c.TreeChanged();
            foreach (var c in _owned.ToArray()) c.TreeChanged();
        }

        internal virtual void OnTreeChanged() { }

        // The resources of an Application or a VisualElement: made on first use; a change looks the tree up again.
        ResourceDictionary _resources;

        internal ResourceDictionary GetResources()
        {
            if (_resources == null) SetResources(new ResourceDictionary());
            return _resources;
        }

        internal void SetResources(ResourceDictionary value)
        {
            if (_resources != null) _resources.ValuesChanged -= TreeChanged;
            _resources = value;
            if (value != null) value.ValuesChanged += TreeChanged;
            TreeChanged();
        }

        internal bool TryFindResource(string key, out object value)
        {
            Element top = null;
            for (var e = this; e != null; e = e.Parent)
            {
                top = e;
                var rd = e._resources;
                if (rd != null && rd.TryGetValue(key, out value)) return true;
            }
            value = null;
            var app = Application.Current;
            return !(top is Application) && app != null && app.Resources.TryGetValue(key, out value);
        }

        public void SetDynamicResource(BindableProperty property, string key) => SetDynamicKey(property, key);

        public object FindByName(string name)
        {
            for (var e = this; e != null; e = e.Parent)
            {
                var ns = NameScope.GetNameScope(e);
                if (ns != null) return ns.FindByName(name);
            }
            throw new InvalidOperationException("The element has no name scope.");
        }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name)
        {
            try { return (T)element.FindByName(name); }
            catch (InvalidCastException) { return default(T); }
        }
    }

    public class VisualElement : Element
    {
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty BackgroundProperty = BindableProperty.Create(nameof(Background), typeof(Brush), typeof(VisualElement), null);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create(nameof(WidthRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty MinimumHeightRequestProperty = BindableProperty.Create(nameof(MinimumHeightRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty TranslationXProperty = BindableProperty.Create(nameof(TranslationX), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty TranslationYProperty = BindableProperty.Create(nameof(TranslationY), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty VisualProperty = BindableProperty.Create(nameof(Visual), typeof(IVisual), typeof(VisualElement), VisualMarker.MatchParent);
        /// <summary>
        /// IsFocusedProperty is an ordinary writable property here, so SetValue on it succeeds from
        /// any code, unlike Xamarin.Forms, where it is read-only, created through a
        /// BindablePropertyKey, and setting it without that key throws.
        /// </summary>
        public static readonly BindableProperty IsFocusedProperty = BindableProperty.Create(nameof(IsFocused), typeof(bool), typeof(VisualElement), false);
        public static readonly BindableProperty StyleProperty = BindableProperty.Create(nameof(Style), typeof(Style), typeof(VisualElement), null,
            propertyChanged: (b, o, n) => ((VisualElement)b).UpdateStyle());

        Style _implicitStyle, _appliedStyle;
        Rectangle _bounds = new Rectangle(0, 0, -1, -1);

        public VisualElement()
        {
            Behaviors = new HookList<Behavior>(b => ((IAttachedObject)b).AttachTo(this), b => ((IAttachedObject)b).DetachFrom(this));
            Triggers = new HookList<TriggerBase>(t => ((IAttachedObject)t).AttachTo(this), t => ((IAttachedObject)t).DetachFrom(this));
        }

        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public Brush Background { get => (Brush)GetValue(BackgroundProperty); set => SetValue(BackgroundProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public double MinimumHeightRequest { get => (double)GetValue(MinimumHeightRequestProperty); set => SetValue(MinimumHeightRequestProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty) && IsEnabledCore; set => SetValue(IsEnabledProperty, value); }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public double TranslationX { get => (double)GetValue(TranslationXProperty); set => SetValue(TranslationXProperty, value); }
        public double TranslationY { get => (double)GetValue(TranslationYProperty); set => SetValue(TranslationYProperty, value); }
        public IVisual Visual { get => (IVisual)GetValue(VisualProperty); set => SetValue(VisualProperty, value); }
        public bool IsFocused => (bool)GetValue(IsFocusedProperty);
        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }

        public IList<Behavior> Behaviors { get; }
        public IList<TriggerBase> Triggers { get; }

        public INavigation Navigation
        {
            get
            {
                for (Element e = this; e != null; e = e.Parent)
                    if (e is NavigationPage np) return np.Nav;
                return PageNavigation.Window;
            }
        }

        public ResourceDictionary Resources { get => GetResources(); set => SetResources(value); }

        protected virtual bool IsEnabledCore => true;

        protected void ChangeIsEnabledCore()
        {
            OnPropertyChanged(nameof(IsEnabled));
        }

        public Rectangle Bounds => _bounds;
        public double Width => _bounds.Width;
        public double Height => _bounds.Height;

        /// <summary>
        /// Layout only stores the bounds and raises a change for Bounds, and Width and Height just
        /// read the stored rectangle with no change notice of their own, unlike Xamarin.Forms,
        /// where Layout also updates the X, Y, Width and Height bindable properties and raises
        /// SizeChanged.
        /// </summary>
        public void Layout(Rectangle bounds)
        {
            _bounds = bounds;
            OnPropertyChanged(nameof(Bounds));
        }
        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;

        /// <summary>
        /// Focus decides by itself here: it fails only on a disabled or hidden element, then sets
        /// IsFocused and raises Focused at once, unlike Xamarin.Forms, where the request goes to
        /// the platform renderer and the renderer's answer gives the result.
        /// </summary>
        public bool Focus()
        {
            if (IsFocused) return true;
            if (!IsEnabled || !IsVisible) return false;
            DeviceHost.Focusing(this);
            SetValue(IsFocusedProperty, true);
            Focused?.Invoke(this, new FocusEventArgs());
            return true;
        }

        public void Unfocus()
        {
            if (!IsFocused) return;
            SetValue(IsFocusedProperty, false);
            DeviceHost.Unfocusing(this);
            Unfocused?.Invoke(this, new FocusEventArgs());
        }

        internal override void OnTreeChanged()
        {
            var key = GetType().FullName;
            var found = ResourceDictionary.StyleKeys.Contains(key) && TryFindResource(key, out var s) ? s as Style : null;
            if (found == _implicitStyle) return;
            _implicitStyle = found;
            UpdateStyle();
        }

        void UpdateStyle()
        {
            var style = Style ?? _implicitStyle;
            if (style == _appliedStyle) return;
            _appliedStyle?.Unapply(this);
            _appliedStyle = style;
            style?.Apply(this);
        }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View), default(Thickness));

        public View()
        {
            GestureRecognizers = new HookList<IGestureRecognizer>(g => Own(g as Element), g => Disown(g as Element));
        }

        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
        public IList<IGestureRecognizer> GestureRecognizers { get; }
    }

    public class FocusEventArgs : EventArgs { }

    public class ResourceDictionary : IEnumerable<KeyValuePair<string, object>>
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        readonly ObservableCollection<ResourceDictionary> _merged = new ObservableCollection<ResourceDictionary>();

        public ResourceDictionary()
        {
            _merged.CollectionChanged += (s, e) =>
            {
                foreach (ResourceDictionary d in e.NewItems ?? new ResourceDictionary[0]) d.ValuesChanged += Changed;
                foreach (ResourceDictionary d in e.OldItems ?? new ResourceDictionary[0]) d.ValuesChanged -= Changed;
                Changed();
            };
        }

        internal event Action ValuesChanged;

        // Keys under which some dictionary holds a style: implicit styles are looked for only under these.
        internal static readonly HashSet<string> StyleKeys = new HashSet<string>();
        void Changed() => ValuesChanged?.Invoke();

        public object this[string index]
            => TryGetValue(index, out var v) ? v : throw new KeyNotFoundException($"No resource with key '{index}'.");

        public void Add(string key, object value)
        {
            if (_values.ContainsKey(key)) throw new ArgumentException($"The key '{key}' is in the dictionary already.");
            _values.Add(key, value);
            if (value is Style) StyleKeys.Add(key);
            Changed();
        }

        public void Add(Style style) => Add(style.TargetType.FullName, style);
        public void Add(ResourceDictionary mergedResourceDictionary) => _merged.Add(mergedResourceDictionary);

        public bool TryGetValue(string key, out object value)
        {
            if (key != null && _values.TryGetValue(key, out value)) return true;
            for (int i = _merged.Count - 1; i >= 0; i--)
                if (_merged[i].TryGetValue(key, out value)) return true;
            value = null;
            return false;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface IAttachedObject
    {
        void AttachTo(BindableObject bindable);
        void DetachFrom(BindableObject bindable);
    }

    public abstract class Behavior : BindableObject, IAttachedObject
    {
        /// <summary>
        /// Any bindable is accepted here and Behavior&lt;T&gt; then casts it, so one of the wrong
        /// type throws InvalidCastException, unlike Xamarin.Forms, where attaching checks the
        /// behavior's associated type first and throws InvalidOperationException.
        /// </summary>
        void IAttachedObject.AttachTo(BindableObject bindable) => OnAttachedTo(bindable);
        void IAttachedObject.DetachFrom(BindableObject bindable) => OnDetachingFrom(bindable);
        protected virtual void OnAttachedTo(BindableObject bindable) { }
        protected virtual void OnDetachingFrom(BindableObject bindable) { }
    }

    public abstract class Behavior<T> : Behavior where T : BindableObject
    {
        protected override void OnAttachedTo(BindableObject bindable) { base.OnAttachedTo(bindable); OnAttachedTo((T)bindable); }
        protected override void OnDetachingFrom(BindableObject bindable) { OnDetachingFrom((T)bindable); base.OnDetachingFrom(bindable); }
        protected virtual void OnAttachedTo(T bindable) { }
        protected virtual void OnDetachingFrom(T bindable) { }
    }

    // Animations and layout requests finish at once: the stand-in draws nothing.
    public static class ViewExtensions
    {
        public static Task<bool> TranslateTo(this VisualElement view, double x, double y, uint length = 250, Easing easing = null)
        {
            view.TranslationX = x;
            view.TranslationY = y;
            return Task.FromResult(false);
        }

        public static Task<bool> LayoutTo(this VisualElement view, Rectangle bounds, uint length = 250, Easing easing = null)
        {
            view.Layout(bounds);
            return Task.FromResult(false);
        }
    }
}
