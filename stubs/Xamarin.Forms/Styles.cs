// Stand-in for Xamarin.Forms: Style, Setter, triggers (applied and reverted) and the visual state groups (stored only).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xamarin.Forms
{
    [ContentProperty(nameof(Value))]
    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }

        internal void Apply(BindableObject target, object owner, int rank)
        {
            if (Property == null) return;
            if (Value is BindingBase b) target.SetLayerBinding(Property, owner, rank, b);
            else target.SetLayer(Property, owner, rank, Value);
        }
    }

    [ContentProperty(nameof(Setters))]
    public sealed class Style
    {
        public Type TargetType { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();

        internal void Apply(BindableObject target)
        {
            foreach (var s in Setters) s.Apply(target, this, 0);
        }

        internal void Unapply(BindableObject target)
        {
            foreach (var s in Setters) if (s.Property != null) target.ClearLayer(s.Property, this);
        }
    }

    public abstract class TriggerBase : BindableObject, IAttachedObject
    {
        readonly Dictionary<BindableObject, Watch> _watches = new Dictionary<BindableObject, Watch>();

        internal TriggerBase(Type targetType) { TargetType = targetType; }

        public Type TargetType { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();

        // One attached target: the condition is watched and the setters go on and off with it.
        internal sealed class Watch
        {
            public BindableObject Target;
            public bool Active;
            public Action Stop;
        }

        void IAttachedObject.AttachTo(BindableObject bindable)
        {
            var w = new Watch { Target = bindable };
            _watches[bindable] = w;
            Start(w);
        }

        void IAttachedObject.DetachFrom(BindableObject bindable)
        {
            if (!_watches.TryGetValue(bindable, out var w)) return;
            _watches.Remove(bindable);
            w.Stop?.Invoke();
            Set(w, false);
        }

        internal abstract void Start(Watch w);

        internal void Set(Watch w, bool on)
        {
            if (w.Active == on) return;
            w.Active = on;
            foreach (var s in Setters)
            {
                var owner = (w, s);
                if (on) s.Apply(w.Target, owner, 2);
                else if (s.Property != null) w.Target.ClearLayer(s.Property, owner);
            }
        }
    }

    [ContentProperty(nameof(Setters))]
    public sealed class DataTrigger : TriggerBase
    {
        public DataTrigger() : base(null) { }
        public DataTrigger(Type targetType) : base(targetType) { }

        public BindingBase Binding { get; set; }
        public object Value { get; set; }

        internal override void Start(Watch w)
        {
            // Only a Binding is watched in this stub. A null Binding or another BindingBase, such
            // as a MultiBinding, leaves the setters off for good, whereas Xamarin.Forms evaluates
            // any BindingBase.
            if (!(Binding is Binding b)) return;
            var expr = new BindingExpression(w.Target, b, typeof(object), BindingMode.OneWay, v => Set(w, Conversion.Matches(v, Value)), false);
            w.Target.AddExpression(expr);
            w.Stop = () => w.Target.RemoveExpression(expr);
        }
    }

    [ContentProperty(nameof(Setters))]
    public sealed class Trigger : TriggerBase
    {
        public Trigger() : base(null) { }
        public Trigger(Type targetType) : base(targetType) { }

        public BindableProperty Property { get; set; }
        public object Value { get; set; }

        internal override void Start(Watch w)
        {
            if (Property == null) return;
            System.ComponentModel.PropertyChangedEventHandler h = (s, e) =>
            {
                if (e.PropertyName == Property.PropertyName) Set(w, Conversion.Matches(w.Target.GetValue(Property), Value));
            };
            w.Target.PropertyChanged += h;
            w.Stop = () => w.Target.PropertyChanged -= h;
            Set(w, Conversion.Matches(w.Target.GetValue(Property), Value));
        }
    }

    [ContentProperty(nameof(Setters))]
    public sealed class VisualState
    {
        public string Name { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
    }

    [ContentProperty(nameof(States))]
    public sealed class VisualStateGroup
    {
        public IList<VisualState> States { get; } = new List<VisualState>();
    }

    public class VisualStateGroupList : Collection<VisualStateGroup> { }

    public static class VisualStateManager
    {
        public static readonly BindableProperty VisualStateGroupsProperty = BindableProperty.CreateAttached("VisualStateGroups",
            typeof(IList<VisualStateGroup>), typeof(VisualElement), null, defaultValueCreator: b => new VisualStateGroupList());

        public static IList<VisualStateGroup> GetVisualStateGroups(VisualElement visualElement)
            => (IList<VisualStateGroup>)visualElement.GetValue(VisualStateGroupsProperty);

        public static void SetVisualStateGroups(VisualElement visualElement, VisualStateGroupList value)
            => visualElement.SetValue(VisualStateGroupsProperty, value);
    }
}
