// Stand-in for Xamarin.Forms: items views (CollectionView, CarouselView, ListView), IndicatorView and cells.
// The phone shows every item: one view per item of ItemsSource, rebuilt as the source changes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public abstract class ItemsView : View, IDeviceView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).Views.SetSource((IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).Views.Rebuild());
        public static readonly BindableProperty EmptyViewProperty = BindableProperty.Create(nameof(EmptyView), typeof(object), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).Extra(o, n));
        /// <summary>
        /// Reaching the threshold only runs the command here, and no RemainingItemsThresholdReached
        /// event exists, unlike Xamarin.Forms, whose ItemsView raises that event as well as running
        /// the command.
        /// </summary>
        public static readonly BindableProperty RemainingItemsThresholdProperty = BindableProperty.Create(nameof(RemainingItemsThreshold), typeof(int), typeof(ItemsView), -1,
            propertyChanged: (b, o, n) => ((ItemsView)b).ItemsChanged());
        public static readonly BindableProperty RemainingItemsThresholdReachedCommandProperty = BindableProperty.Create(nameof(RemainingItemsThresholdReachedCommand), typeof(ICommand), typeof(ItemsView), null);
        public static readonly BindableProperty RemainingItemsThresholdReachedCommandParameterProperty = BindableProperty.Create(nameof(RemainingItemsThresholdReachedCommandParameter), typeof(object), typeof(ItemsView), null);

        internal readonly ItemViews Views;
        readonly Dictionary<object, Element> _extras = new Dictionary<object, Element>();
        bool _thresholdPending;

        internal ItemsView()
        {
            Views = new ItemViews(this, () => ItemTemplate, (i, e) => InsertLogical(i, e), RemoveLogical, ItemsChanged);
        }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object EmptyView { get => GetValue(EmptyViewProperty); set => SetValue(EmptyViewProperty, value); }
        public int RemainingItemsThreshold { get => (int)GetValue(RemainingItemsThresholdProperty); set => SetValue(RemainingItemsThresholdProperty, value); }
        public ICommand RemainingItemsThresholdReachedCommand { get => (ICommand)GetValue(RemainingItemsThresholdReachedCommandProperty); set => SetValue(RemainingItemsThresholdReachedCommandProperty, value); }
        public object RemainingItemsThresholdReachedCommandParameter { get => GetValue(RemainingItemsThresholdReachedCommandParameterProperty); set => SetValue(RemainingItemsThresholdReachedCommandParameterProperty, value); }

        // Header, footer and empty view: a view is shown as it is, anything else as a label with its text.
        internal void Extra(object oldValue, object newValue)
        {
            if (oldValue != null && _extras.TryGetValue(oldValue, out var old)) { _extras.Remove(oldValue); RemoveLogical(old); }
            if (newValue == null) return;
            var e = newValue as Element ?? new Label { Text = newValue.ToString() };
            _extras[newValue] = e;
            AddLogical(e);
        }

        internal Element ExtraView(object value) => value != null && _extras.TryGetValue(value, out var e) ? e : null;

        // The whole list is on screen, so the end is always reached: ask for more once after each change.
        void ItemsChanged()
        {
            ItemsUpdated();
            if (_thresholdPending || RemainingItemsThreshold < 0 || Views.Items.Count == 0) return;
            _thresholdPending = true;
            Device.BeginInvokeOnMainThread(() =>
            {
                _thresholdPending = false;
                if (RemainingItemsThreshold < 0 || Views.Items.Count == 0) return;
                CommandLink.Run(RemainingItemsThresholdReachedCommand, RemainingItemsThresholdReachedCommandParameter);
            });
        }

        internal virtual void ItemsUpdated() { }

        internal virtual IEnumerable<Element> Shown()
        {
            if (Views.Items.Count == 0) { var empty = ExtraView(EmptyView); if (empty != null) yield return empty; }
            foreach (var (_, root) in Views.Items) yield return root;
        }

        internal virtual void OnItemTap(object item, int index) { }

        IEnumerable<Element> IDeviceView.VisibleChildren => Shown();

        bool IDeviceView.Tap(Element via)
        {
            var i = Views.Items.FindIndex(x => x.Root == via);
            if (i < 0) return false;
            OnItemTap(Views.Items[i].Item, i);
            return true;
        }
    }

    public class SelectableItemsView : ItemsView
    {
        /// <summary>
        /// Header and Footer sit on SelectableItemsView here, while in Xamarin.Forms they belong to
        /// StructuredItemsView, a base class that sits between SelectableItemsView and ItemsView.
        /// </summary>
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(object), typeof(SelectableItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).Extra(o, n));
        public static readonly BindableProperty FooterProperty = BindableProperty.Create(nameof(Footer), typeof(object), typeof(SelectableItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).Extra(o, n));
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(SelectableItemsView), SelectionMode.None);
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SelectableItemsView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SelectableItemsView)b).SelectionChanged());
        public static readonly BindableProperty SelectionChangedCommandProperty = BindableProperty.Create(nameof(SelectionChangedCommand), typeof(ICommand), typeof(SelectableItemsView), null);
        public static readonly BindableProperty SelectionChangedCommandParameterProperty = BindableProperty.Create(nameof(SelectionChangedCommandParameter), typeof(object), typeof(SelectableItemsView), null);

        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public object Footer { get => GetValue(FooterProperty); set => SetValue(FooterProperty, value); }
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public ICommand SelectionChangedCommand { get => (ICommand)GetValue(SelectionChangedCommandProperty); set => SetValue(SelectionChangedCommandProperty, value); }
        public object SelectionChangedCommandParameter { get => GetValue(SelectionChangedCommandParameterProperty); set => SetValue(SelectionChangedCommandParameterProperty, value); }

        /// <summary>
        /// A selection change only runs the command here and there is no SelectionChanged event,
        /// unlike Xamarin.Forms, which also raises SelectionChanged carrying the previous and the
        /// current selection.
        /// </summary>
        void SelectionChanged() => CommandLink.Run(SelectionChangedCommand, SelectionChangedCommandParameter);

        internal override IEnumerable<Element> Shown()
        {
            var h = ExtraView(Header);
            if (h != null) yield return h;
            foreach (var e in base.Shown()) yield return e;
            var f = ExtraView(Footer);
            if (f != null) yield return f;
        }

        internal override void OnItemTap(object item, int index)
        {
            if (SelectionMode == SelectionMode.Single) SelectedItem = item;
        }
    }

    public class CollectionView : SelectableItemsView { }

    /// <summary>
    /// These event args carry nothing here, unlike Xamarin.Forms, where CurrentItemChangedEventArgs
    /// holds the PreviousItem and the CurrentItem.
    /// </summary>
    public class CurrentItemChangedEventArgs : EventArgs { }

    // Shows the item at Position; Position, CurrentItem and the linked IndicatorView move together.
    public class CarouselView : ItemsView
    {
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselView), 0, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CarouselView)b).PositionChangedCore((int)o, (int)n));
        public static readonly BindableProperty CurrentItemProperty = BindableProperty.Create(nameof(CurrentItem), typeof(object), typeof(CarouselView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CarouselView)b).CurrentItemChangedCore(o, n));
        public static readonly BindableProperty LoopProperty = BindableProperty.Create(nameof(Loop), typeof(bool), typeof(CarouselView), true);
        public static readonly BindableProperty IsSwipeEnabledProperty = BindableProperty.Create(nameof(IsSwipeEnabled), typeof(bool), typeof(CarouselView), true);
        public static readonly BindableProperty IsScrollAnimatedProperty = BindableProperty.Create(nameof(IsScrollAnimated), typeof(bool), typeof(CarouselView), true);

        IndicatorView _indicator;
        bool _syncing;

        public int Position { get => (int)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public object CurrentItem { get => GetValue(CurrentItemProperty); set => SetValue(CurrentItemProperty, value); }
        public bool Loop { get => (bool)GetValue(LoopProperty); set => SetValue(LoopProperty, value); }
        public bool IsSwipeEnabled { get => (bool)GetValue(IsSwipeEnabledProperty); set => SetValue(IsSwipeEnabledProperty, value); }
        public bool IsScrollAnimated { get => (bool)GetValue(IsScrollAnimatedProperty); set => SetValue(IsScrollAnimatedProperty, value); }

        public IndicatorView IndicatorView
        {
            get => _indicator;
            set
            {
                if (_indicator != null) _indicator.PropertyChanged -= IndicatorMoved;
                _indicator = value;
                if (value == null) return;
                value.ItemsSource = ItemsSource;
                value.Position = Position;
                value.PropertyChanged += IndicatorMoved;
            }
        }

        public event EventHandler<CurrentItemChangedEventArgs> CurrentItemChanged;

        internal override void ItemsUpdated()
        {
            if (_indicator != null) _indicator.ItemsSource = ItemsSource;
            SyncItem();
        }

        void IndicatorMoved(object s, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IndicatorView.Position) && _indicator.Position != Position) Position = _indicator.Position;
        }

        object ItemAt(int i) => i >= 0 && i < Views.Items.Count ? Views.Items[i].Item : null;

        void SyncItem()
        {
            if (_syncing) return;
            _syncing = true;
            CurrentItem = ItemAt(Position);
            _syncing = false;
        }

        void PositionChangedCore(int oldValue, int newValue)
        {
            SyncItem();
            if (_indicator != null) _indicator.Position = newValue;
        }

        void CurrentItemChangedCore(object oldValue, object newValue)
        {
            if (!_syncing)
            {
                var i = Views.Items.FindIndex(x => Equals(x.Item, newValue));
                if (i >= 0 && i != Position) { _syncing = true; Position = i; _syncing = false; }
            }
            CurrentItemChanged?.Invoke(this, new CurrentItemChangedEventArgs());
        }

        internal override IEnumerable<Element> Shown()
        {
            if (Views.Items.Count == 0) return base.Shown();
            var i = Math.Min(Math.Max(Position, 0), Views.Items.Count - 1);
            return new[] { Views.Items[i].Root };
        }
    }

    public class IndicatorView : TemplatedView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(IndicatorView), null);
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(int), typeof(IndicatorView), 0, BindingMode.TwoWay);
        public static readonly BindableProperty IndicatorColorProperty = BindableProperty.Create(nameof(IndicatorColor), typeof(Color), typeof(IndicatorView), Color.Default);
        public static readonly BindableProperty SelectedIndicatorColorProperty = BindableProperty.Create(nameof(SelectedIndicatorColor), typeof(Color), typeof(IndicatorView), Color.Default);

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public int Position { get => (int)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public Color IndicatorColor { get => (Color)GetValue(IndicatorColorProperty); set => SetValue(IndicatorColorProperty, value); }
        public Color SelectedIndicatorColor { get => (Color)GetValue(SelectedIndicatorColorProperty); set => SetValue(SelectedIndicatorColorProperty, value); }
    }

    public abstract class Cell : Element
    {
    }

    [ContentProperty(nameof(View))]
    public class ViewCell : Cell
    {
        View _view;
        public View View
        {
            get => _view;
            set
            {
                RemoveLogical(_view);
                _view = value;
                AddLogical(value);
            }
        }
    }

    public class ItemsView<TVisual> : View, IDeviceView where TVisual : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsView<TVisual>), null,
            propertyChanged: (b, o, n) => ((ItemsView<TVisual>)b).Realize());
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsView<TVisual>), null,
            propertyChanged: (b, o, n) => ((ItemsView<TVisual>)b).Views.Rebuild());

        internal readonly ItemViews Views;
        bool _realizing;

        // The platform asks a ListView for its rows when it lays the list out, after the app's current work on the main
        // thread: the cells of a new source are made then, from the items as they are by that time.
        void Realize()
        {
            if (_realizing) return;
            _realizing = true;
            Device.BeginInvokeOnMainThread(() => { _realizing = false; Views.SetSource(ItemsSource); });
        }

        internal ItemsView()
        {
            Views = new ItemViews(this, () => ItemTemplate, (i, e) => InsertLogical(i, e), RemoveLogical, null);
        }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }

        internal virtual IEnumerable<Element> Shown() => Views.Items.Select(x => x.Root);

        IEnumerable<Element> IDeviceView.VisibleChildren => Shown();

        // A tap on a row is taken; nothing in the app listens to it.
        bool IDeviceView.Tap(Element via) => Views.Items.Any(x => x.Root == via);
    }

    /// <summary>
    /// This ListView has no SelectedItem and no ItemTapped or ItemSelected event, so a tapped row
    /// selects nothing, unlike Xamarin.Forms, where a tap raises ItemTapped and, in Single
    /// selection mode, selects the row and raises ItemSelected.
    /// </summary>
    public class ListView : ItemsView<Cell>
    {
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(object), typeof(ListView), null,
            propertyChanged: (b, o, n) => { var l = (ListView)b; l.RemoveLogical(l._header); l._header = n == null ? null : n as Element ?? new Label { Text = n.ToString() }; l.AddLogical(l._header); });
        public static readonly BindableProperty HasUnevenRowsProperty = BindableProperty.Create(nameof(HasUnevenRows), typeof(bool), typeof(ListView), false);
        public static readonly BindableProperty SeparatorVisibilityProperty = BindableProperty.Create(nameof(SeparatorVisibility), typeof(SeparatorVisibility), typeof(ListView), SeparatorVisibility.Default);

        Element _header;

        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public bool HasUnevenRows { get => (bool)GetValue(HasUnevenRowsProperty); set => SetValue(HasUnevenRowsProperty, value); }
        public SeparatorVisibility SeparatorVisibility { get => (SeparatorVisibility)GetValue(SeparatorVisibilityProperty); set => SetValue(SeparatorVisibilityProperty, value); }
        public ListViewSelectionMode SelectionMode { get; set; } = ListViewSelectionMode.Single;

        internal override IEnumerable<Element> Shown() => (_header == null ? Enumerable.Empty<Element>() : new[] { _header }).Concat(base.Shown());
    }
}
