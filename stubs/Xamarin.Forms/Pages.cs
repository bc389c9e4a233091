// Stand-in for Xamarin.Forms: Application, Page, ContentPage, NavigationPage and INavigation with real stacks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    /// <summary>
    /// Imitates Xamarin.Forms pages and navigation with in-memory lists. The Application keeps the
    /// main page and a list of modal pages, a NavigationPage keeps its stack, and PageNavigation
    /// forwards INavigation calls to one of them. Changes send Disappearing to the page that leaves
    /// the top and Appearing to the one that reaches it, and a NavigationPage passes both on to its
    /// current page. HasAppeared keeps either event from being sent twice in a row.
    /// </summary>
    public class Application : Element
    {
        static Application _current;
        Page _mainPage;
        internal readonly List<Page> Modals = new List<Page>();

        public Application() { Current = this; }

        public static Application Current
        {
            get => _current;
            set => _current = value;
        }

        public Page MainPage
        {
            get => _mainPage;
            set
            {
                if (value == _mainPage) return;
                foreach (var m in Modals.ToArray()) { m.SendDisappearing(); Modals.Remove(m); RemoveLogical(m); }
                var old = _mainPage;
                old?.SendDisappearing();
                RemoveLogical(old);
                _mainPage = value;
                if (value == null) return;
                AddLogical(value);
                value.SendAppearing();
            }
        }

        public ResourceDictionary Resources { get => GetResources(); set => SetResources(value); }

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }

        internal void SendStart() => OnStart();

        // The page on screen at the top: the last modal page, else the main page.
        internal Page TopPage => Modals.Count > 0 ? Modals[Modals.Count - 1] : _mainPage;

        internal void PushModal(Page page)
        {
            TopPage?.SendDisappearing();
            Modals.Add(page);
            AddLogical(page);
            page.SendAppearing();
        }

        internal Page PopModal()
        {
            if (Modals.Count == 0) throw new InvalidOperationException("No modal page to pop.");
            var page = Modals[Modals.Count - 1];
            page.SendDisappearing();
            Modals.RemoveAt(Modals.Count - 1);
            RemoveLogical(page);
            TopPage?.SendAppearing();
            return page;
        }
    }

    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        Task<Page> PopModalAsync();
        Task<Page> PopModalAsync(bool animated);
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task PushModalAsync(Page page, bool animated);
    }

    // The navigation of a NavigationPage (its stack) or of the window (modal pages only).
    internal sealed class PageNavigation : INavigation
    {
        readonly NavigationPage _nav;
        public PageNavigation(NavigationPage nav) { _nav = nav; }
        public static readonly PageNavigation Window = new PageNavigation(null);

        static Application App => Application.Current ?? throw new InvalidOperationException("There is no Application.");
        NavigationPage Nav => _nav ?? throw new InvalidOperationException("This page is not inside a NavigationPage.");
        public IReadOnlyList<Page> NavigationStack => _nav?.Stack.ToList() ?? new List<Page>();
        public Task<Page> PopAsync() => PopAsync(true);
        public Task<Page> PopAsync(bool animated) => Nav.PopAsync(animated);
        public Task<Page> PopModalAsync() => PopModalAsync(true);
        public Task<Page> PopModalAsync(bool animated) => Task.FromResult(App.PopModal());
        public Task PushAsync(Page page) => PushAsync(page, true);
        public Task PushAsync(Page page, bool animated) => Nav.PushAsync(page, animated);
        /// <summary>
        /// Both modal calls finish at once and ignore animated, whereas in Xamarin.Forms the
        /// returned task completes after the platform's transition.
        /// </summary>
        public Task PushModalAsync(Page page, bool animated) { App.PushModal(page); return Task.CompletedTask; }
    }

    public class Page : VisualElement, IDeviceView
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page), null);

        internal bool HasAppeared;

        public Page()
        {
            ToolbarItems = new HookList<ToolbarItem>(t => Own(t), t => Disown(t));
        }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public IList<ToolbarItem> ToolbarItems { get; }

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }

        internal virtual Page ShownPage => null;

        internal void SendAppearing()
        {
            if (HasAppeared) return;
            HasAppeared = true;
            OnAppearing();
            ShownPage?.SendAppearing();
        }

        internal void SendDisappearing()
        {
            if (!HasAppeared) return;
            HasAppeared = false;
            ShownPage?.SendDisappearing();
            OnDisappearing();
        }

        public bool SendBackButtonPressed() => OnBackButtonPressed();

        // By default Back closes a modal page; the main page leaves it to the system.
        protected virtual bool OnBackButtonPressed()
        {
            var app = Parent as Application;
            if (app == null || this == app.MainPage || !app.Modals.Contains(this)) return false;
            app.PopModal();
            return true;
        }

        public Task DisplayAlert(string title, string message, string cancel)
            => DeviceHost.Request("alert", title, message, cancel);

        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
            => await DeviceHost.Request("alert", title, message, accept, cancel) == accept;

        IEnumerable<Element> IDeviceView.VisibleChildren => ToolbarItems.Cast<Element>().Concat(LogicalChildren);
    }

    [ContentProperty(nameof(Content))]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage), null,
            propertyChanged: ContentChanged);

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    }

    public class NavigationPage : Page
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(NavigationPage), Color.Default);
        public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create(nameof(BarTextColor), typeof(Color), typeof(NavigationPage), Color.Default);

        internal readonly List<Page> Stack = new List<Page>();
        internal readonly PageNavigation Nav;

        public NavigationPage() { Nav = new PageNavigation(this); }

        public NavigationPage(Page root) : this()
        {
            Stack.Add(root);
            AddLogical(root);
        }

        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Color BarTextColor { get => (Color)GetValue(BarTextColorProperty); set => SetValue(BarTextColorProperty, value); }
        public Page CurrentPage => Stack.Count == 0 ? null : Stack[Stack.Count - 1];

        public static bool GetHasNavigationBar(BindableObject page) => (bool)page.GetValue(HasNavigationBarProperty);
        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);

        internal override Page ShownPage => CurrentPage;

        /// <summary>
        /// Completes at once and ignores animated, whereas in Xamarin.Forms the task ends after the
        /// platform's push transition.
        /// </summary>
        public Task PushAsync(Page page, bool animated)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            if (Stack.Contains(page)) throw new InvalidOperationException("The page is on the stack already.");
            var old = CurrentPage;
            Stack.Add(page);
            AddLogical(page);
            if (HasAppeared)
            {
                old?.SendDisappearing();
                page.SendAppearing();
            }
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync() => PopAsync(true);

        public Task<Page> PopAsync(bool animated)
        {
            if (Stack.Count <= 1) return Task.FromResult<Page>(null);
            var page = CurrentPage;
            page.SendDisappearing();
            Stack.Remove(page);
            RemoveLogical(page);
            if (HasAppeared) CurrentPage.SendAppearing();
            return Task.FromResult(page);
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage != null && CurrentPage.SendBackButtonPressed()) return true;
            if (Stack.Count > 1) { PopAsync(); return true; }
            return base.OnBackButtonPressed();
        }
    }
}

namespace Xamarin.Forms.PlatformConfiguration.iOSSpecific
{
    public static class Page
    {
        public static readonly BindableProperty UseSafeAreaProperty = BindableProperty.CreateAttached("UseSafeArea", typeof(bool), typeof(Page), false);
        public static bool GetUseSafeArea(BindableObject element) => (bool)element.GetValue(UseSafeAreaProperty);
        public static void SetUseSafeArea(BindableObject element, bool value) => element.SetValue(UseSafeAreaProperty, value);
    }
}
