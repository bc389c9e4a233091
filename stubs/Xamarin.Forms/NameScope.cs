// Stand-in for Xamarin.Forms.Internals: INameScope and NameScope (x:Name lookup).
using System;
using System.Collections.Generic;

namespace Xamarin.Forms.Internals
{
    public interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
    }

    public class NameScope : INameScope
    {
        public static readonly BindableProperty NameScopeProperty = BindableProperty.CreateAttached("NameScope", typeof(INameScope), typeof(NameScope), null);

        readonly Dictionary<string, object> _names = new Dictionary<string, object>();

        /// <summary>
        /// A null name gives null in this stub; Xamarin.Forms looks the name up in its dictionary
        /// directly, which throws for null.
        /// </summary>
        public object FindByName(string name) => name != null && _names.TryGetValue(name, out var o) ? o : null;

        public void RegisterName(string name, object scopedElement)
        {
            if (_names.ContainsKey(name)) throw new ArgumentException($"The name '{name}' is taken in this scope", nameof(name));
            _names[name] = scopedElement;
        }

        public static INameScope GetNameScope(BindableObject bindable) => (INameScope)bindable.GetValue(NameScopeProperty);
        public static void SetNameScope(BindableObject bindable, INameScope value) => bindable.SetValue(NameScopeProperty, value);
    }
}
