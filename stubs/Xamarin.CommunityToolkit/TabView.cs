// Stand-in for Xamarin.CommunityToolkit.UI.Views: TabView, TabViewItem, TabTappedEventArgs, TabStripPlacement.
// Tapping an item selects it and raises its TabTapped; the phone shows the tab strip and the selected item's content.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public enum TabStripPlacement { Top, Bottom }

    public class TabTappedEventArgs : EventArgs { }

    [ContentProperty(nameof(TabItems))]
    public class TabView : ContentView, IDeviceView
    {
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(TabView), -1, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((TabView)b).Select((int)n));
        public static readonly BindableProperty TabStripPlacementProperty = BindableProperty.Create(nameof(TabStripPlacement), typeof(TabStripPlacement), typeof(TabView), TabStripPlacement.Top);
        /// <summary>
        /// The strip's color and height and the indicator color are only stored; nothing here reads
        /// them, unlike the toolkit, which draws the strip with them.
        /// </summary>
        public static readonly BindableProperty TabStripBackgroundColorProperty = BindableProperty.Create(nameof(TabStripBackgroundColor), typeof(Color), typeof(TabView), Color.Default);
        public static readonly BindableProperty TabStripHeightProperty = BindableProperty.Create(nameof(TabStripHeight), typeof(double), typeof(TabView), 48d);
        public static readonly BindableProperty TabIndicatorColorProperty = BindableProperty.Create(nameof(TabIndicatorColor), typeof(Color), typeof(TabView), Color.Default);
        /// <summary>
        /// Swiping and tab transitions are not modeled here: these two flags are stored and never
        /// read.
        /// </summary>
        public static readonly BindableProperty IsSwipeEnabledProperty = BindableProperty.Create(nameof(IsSwipeEnabled), typeof(bool), typeof(TabView), true);
        public static readonly BindableProperty IsTabTransitionEnabledProperty = BindableProperty.Create(nameof(IsTabTransitionEnabled), typeof(bool), typeof(TabView), true);

        public TabView()
        {
            TabItems.CollectionChanged += (s, e) =>
            {
                foreach (TabViewItem i in e.OldItems ?? new TabViewItem[0]) { i.Owner = null; RemoveLogicalChild(i); }
                foreach (TabViewItem i in e.NewItems ?? new TabViewItem[0]) { i.Owner = this; AddLogicalChild(i); }
                if (SelectedIndex < 0 && TabItems.Count > 0) SelectedIndex = 0;
                else Select(SelectedIndex);
            };
        }

        public ObservableCollection<TabViewItem> TabItems { get; } = new ObservableCollection<TabViewItem>();
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public TabStripPlacement TabStripPlacement { get => (TabStripPlacement)GetValue(TabStripPlacementProperty); set => SetValue(TabStripPlacementProperty, value); }
        public Color TabStripBackgroundColor { get => (Color)GetValue(TabStripBackgroundColorProperty); set => SetValue(TabStripBackgroundColorProperty, value); }
        public double TabStripHeight { get => (double)GetValue(TabStripHeightProperty); set => SetValue(TabStripHeightProperty, value); }
        public Color TabIndicatorColor { get => (Color)GetValue(TabIndicatorColorProperty); set => SetValue(TabIndicatorColorProperty, value); }
        public bool IsSwipeEnabled { get => (bool)GetValue(IsSwipeEnabledProperty); set => SetValue(IsSwipeEnabledProperty, value); }
        public bool IsTabTransitionEnabled { get => (bool)GetValue(IsTabTransitionEnabledProperty); set => SetValue(IsTabTransitionEnabledProperty, value); }

        void Select(int index)
        {
            for (int i = 0; i < TabItems.Count; i++) TabItems[i].IsSelected = i == index;
        }

        internal void ItemSelected(TabViewItem item)
        {
            var i = TabItems.IndexOf(item);
            if (i >= 0) SelectedIndex = i;
        }

        internal void ItemTapped(TabViewItem item)
        {
            var i = TabItems.IndexOf(item);
            if (i < 0 || !item.IsEnabled) return;
            SelectedIndex = i;
            item.OnTabTapped(new TabTappedEventArgs());
        }

        IEnumerable<Element> IDeviceView.VisibleChildren
        {
            get
            {
                var selected = SelectedIndex >= 0 && SelectedIndex < TabItems.Count ? TabItems[SelectedIndex].Content : null;
                var content = selected == null ? new Element[0] : new Element[] { selected };
                return TabStripPlacement == TabStripPlacement.Bottom ? content.Concat(TabItems) : TabItems.Concat<Element>(content);
            }
        }
    }

    [ContentProperty(nameof(Content))]
    public class TabViewItem : TemplatedView, IDeviceView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(TabViewItem), null);
        /// <summary>
        /// Colors, font sizes, font attributes and icons are only stored in this stub; nothing
        /// reads them, where the toolkit styles the tab header with them.
        /// </summary>
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(TabViewItem), Color.Default);
        public static readonly BindableProperty TextColorSelectedProperty = BindableProperty.Create(nameof(TextColorSelected), typeof(Color), typeof(TabViewItem), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(TabViewItem), 14d);
        public static readonly BindableProperty FontSizeSelectedProperty = BindableProperty.Create(nameof(FontSizeSelected), typeof(double), typeof(TabViewItem), 14d);
        public static readonly BindableProperty FontAttributesSelectedProperty = BindableProperty.Create(nameof(FontAttributesSelected), typeof(FontAttributes), typeof(TabViewItem), FontAttributes.None);
        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(ImageSource), typeof(TabViewItem), null);
        public static readonly BindableProperty IconSelectedProperty = BindableProperty.Create(nameof(IconSelected), typeof(ImageSource), typeof(TabViewItem), null);
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(TabViewItem), null,
            propertyChanged: ContentChanged);
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(TabViewItem), false,
            propertyChanged: (b, o, n) => { var t = (TabViewItem)b; if ((bool)n) t.Owner?.ItemSelected(t); });

        internal TabView Owner;

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public Color TextColorSelected { get => (Color)GetValue(TextColorSelectedProperty); set => SetValue(TextColorSelectedProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public double FontSizeSelected { get => (double)GetValue(FontSizeSelectedProperty); set => SetValue(FontSizeSelectedProperty, value); }
        public FontAttributes FontAttributesSelected { get => (FontAttributes)GetValue(FontAttributesSelectedProperty); set => SetValue(FontAttributesSelectedProperty, value); }
        public ImageSource Icon { get => (ImageSource)GetValue(IconProperty); set => SetValue(IconProperty, value); }
        public ImageSource IconSelected { get => (ImageSource)GetValue(IconSelectedProperty); set => SetValue(IconSelectedProperty, value); }
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public bool IsSelected { get => (bool)GetValue(IsSelectedProperty); set => SetValue(IsSelectedProperty, value); }

        public event EventHandler<TabTappedEventArgs> TabTapped;

        internal void OnTabTapped(TabTappedEventArgs e) => TabTapped?.Invoke(this, e);

        IEnumerable<Element> IDeviceView.VisibleChildren => Enumerable.Empty<Element>();

        bool IDeviceView.Tap(Element via)
        {
            Owner?.ItemTapped(this);
            return true;
        }
    }
}
