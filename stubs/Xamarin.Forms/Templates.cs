// Stand-in for Xamarin.Forms: DataTemplate, DataTemplateSelector, BindableLayout and the item-view builder they share with items views.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Xamarin.Forms
{
    public interface IDataTemplate
    {
        Func<object> LoadTemplate { get; set; }
    }

    public class DataTemplate : IDataTemplate
    {
        Func<object> _load;

        public DataTemplate() { }
        public DataTemplate(Func<object> loadTemplate) { _load = loadTemplate ?? throw new ArgumentNullException(nameof(loadTemplate)); }

        Func<object> IDataTemplate.LoadTemplate { get => _load; set => _load = value; }

        public object CreateContent()
        {
            if (_load == null) throw new InvalidOperationException("The template has nothing to load.");
            if (this is DataTemplateSelector) throw new InvalidOperationException("A DataTemplateSelector makes no content itself: select a template first.");
            // This stub's DataTemplate only runs the load function, while Xamarin.Forms'
            // CreateContent also applies the values and bindings set on the template with SetValue
            // and SetBinding, which this stub's DataTemplate cannot hold.
            return _load();
        }
    }

    public abstract class DataTemplateSelector : DataTemplate
    {
        public DataTemplate SelectTemplate(object item, BindableObject container)
        {
            var t = OnSelectTemplate(item, container);
            if (t is DataTemplateSelector) throw new NotSupportedException("A DataTemplateSelector chose another DataTemplateSelector.");
            return t;
        }

        protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);
    }

    // Builds one view per item of a source (item as binding context) and follows INotifyCollectionChanged.
    internal sealed class ItemViews
    {
        readonly Element _owner;
        readonly Func<DataTemplate> _template;
        readonly Action<int, Element> _insert;
        readonly Action<Element> _remove;
        readonly Action _changed;
        IEnumerable _source;

        public ItemViews(Element owner, Func<DataTemplate> template, Action<int, Element> insert, Action<Element> remove, Action changed)
        {
            _owner = owner; _template = template; _insert = insert; _remove = remove; _changed = changed;
        }

        public readonly List<(object Item, Element Root)> Items = new List<(object, Element)>();

        public void SetSource(IEnumerable source)
        {
            if (_source is INotifyCollectionChanged o) o.CollectionChanged -= OnChanged;
            _source = source;
            if (source is INotifyCollectionChanged n) n.CollectionChanged += OnChanged;
            Rebuild();
        }

        public void Rebuild()
        {
            foreach (var (_, root) in Items.ToArray()) _remove(root);
            Items.Clear();
            if (_source != null)
                foreach (var item in _source.Cast<object>().ToList()) Insert(Items.Count, item);
            _changed?.Invoke();
        }

        void Insert(int index, object item)
        {
            var root = Create(item);
            Items.Insert(index, (item, root));
            _insert(index, root);
        }

        Element Create(object item)
        {
            var template = _template();
            if (template is DataTemplateSelector sel) template = sel.SelectTemplate(item, _owner);
            var content = template?.CreateContent() ?? new Label { Text = item?.ToString() };
            var root = content as Element ?? new Label { Text = content?.ToString() };
            root.BindingContext = item;
            return root;
        }

        void OnChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewStartingIndex >= 0 && e.NewStartingIndex <= Items.Count)
            {
                int i = e.NewStartingIndex;
                foreach (var item in e.NewItems) Insert(i++, item);
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldStartingIndex >= 0 && e.OldStartingIndex + e.OldItems.Count <= Items.Count)
            {
                for (int k = 0; k < e.OldItems.Count; k++)
                {
                    _remove(Items[e.OldStartingIndex].Root);
                    Items.RemoveAt(e.OldStartingIndex);
                }
            }
            else { Rebuild(); return; }
            _changed?.Invoke();
        }
    }

    public static class BindableLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.CreateAttached("ItemsSource", typeof(IEnumerable), typeof(BindableLayout), null,
            propertyChanged: (b, o, n) => Of(b)?.SetSource((IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.CreateAttached("ItemTemplate", typeof(DataTemplate), typeof(BindableLayout), null,
            propertyChanged: (b, o, n) => Of(b)?.Rebuild());

        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<BindableObject, ItemViews> Views = new System.Runtime.CompilerServices.ConditionalWeakTable<BindableObject, ItemViews>();

        static ItemViews Of(BindableObject b)
        {
            if (!(b is Layout<View> layout)) return null;
            return Views.GetValue(b, k => new ItemViews(layout,
                () => GetItemTemplate(layout),
                (i, e) => layout.Children.Insert(Math.Min(i, layout.Children.Count), e as View ?? (e as ViewCell)?.View),
                e => layout.Children.Remove(e as View ?? (e as ViewCell)?.View), null));
        }

        public static IEnumerable GetItemsSource(BindableObject b) => (IEnumerable)b.GetValue(ItemsSourceProperty);
        public static void SetItemsSource(BindableObject b, IEnumerable value) => b.SetValue(ItemsSourceProperty, value);
        public static DataTemplate GetItemTemplate(BindableObject b) => (DataTemplate)b.GetValue(ItemTemplateProperty);
        public static void SetItemTemplate(BindableObject b, DataTemplate value) => b.SetValue(ItemTemplateProperty, value);
    }
}
