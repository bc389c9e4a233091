// Stand-in for Xamarin.CommunityToolkit.UI.Views: BaseTemplatedView<TControl>, Expander, ExpandDirection, AvatarView.
// Tapping the header flips IsExpanded, runs Command and raises Tapped; the phone shows the content only when expanded.
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>
    /// Only Down and Right exist in this stub, while the toolkit's enum also has Up and Left.
    /// </summary>
    public enum ExpandDirection { Down, Right }

    public abstract class BaseTemplatedView<TControl> : TemplatedView where TControl : View, new()
    {
        protected BaseTemplatedView()
        {
            Control = new TControl();
            AddLogicalChild(Control);
            OnControlInitialized(Control);
        }

        protected TControl Control { get; }

        protected abstract void OnControlInitialized(TControl control);
    }

    [ContentProperty(nameof(Content))]
    public class Expander : BaseTemplatedView<StackLayout>, IDeviceView
    {
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander), null,
            propertyChanged: (b, o, n) => ((Expander)b).SetPart((View)o, (View)n, 0));
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(Expander), null,
            propertyChanged: (b, o, n) => ((Expander)b).SetContent((View)n));
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay);
        /// <summary>
        /// Direction is stored but never read here: the content always goes after the header in one
        /// stack, whatever the value, unlike the toolkit, which uses it to place the content.
        /// </summary>
        public static readonly BindableProperty DirectionProperty = BindableProperty.Create(nameof(Direction), typeof(ExpandDirection), typeof(Expander), ExpandDirection.Down);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(Expander), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(Expander), null);

        readonly TapGestureRecognizer _headerTap = new TapGestureRecognizer();
        readonly ContentView _contentHolder = new ContentView();

        public Expander()
        {
            _headerTap.Tapped += (s, e) => OnHeaderTapped();
        }

        public View Header { get => (View)GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public bool IsExpanded { get => (bool)GetValue(IsExpandedProperty); set => SetValue(IsExpandedProperty, value); }
        public ExpandDirection Direction { get => (ExpandDirection)GetValue(DirectionProperty); set => SetValue(DirectionProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        public event EventHandler Tapped;

        protected override void OnControlInitialized(StackLayout control) => control.Spacing = 0;

        void SetPart(View oldView, View newView, int index)
        {
            if (oldView != null)
            {
                Control.Children.Remove(oldView);
                if (index == 0) oldView.GestureRecognizers.Remove(_headerTap);
            }
            if (newView == null) return;
            Control.Children.Insert(Math.Min(index, Control.Children.Count), newView);
            if (index == 0) newView.GestureRecognizers.Add(_headerTap);
        }

        // The content sits in a ContentView after the header: Produto's Expander_Tapped walks StackLayout > ContentView > content.
        void SetContent(View view)
        {
            _contentHolder.Content = view;
            if (_contentHolder.Parent == null) Control.Children.Add(_contentHolder);
        }

        void OnHeaderTapped()
        {
            if (!IsEnabled) return;
            IsExpanded = !IsExpanded;
            var command = Command;
            if (command != null && command.CanExecute(CommandParameter)) command.Execute(CommandParameter);
            Tapped?.Invoke(this, EventArgs.Empty);
        }

        IEnumerable<Element> IDeviceView.VisibleChildren
        {
            get
            {
                if (Header != null) yield return Header;
                if (IsExpanded && Content != null) yield return Content;
            }
        }
    }

    public class AvatarView : BaseTemplatedView<Frame>, IDeviceView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(AvatarView), null);
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(AvatarView), null);
        public static readonly BindableProperty AspectProperty = BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(AvatarView), Aspect.AspectFill);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }

        protected override void OnControlInitialized(Frame control) { }

        /// <summary>
        /// Text, Source and Aspect are only stored, and the device shows no child of this view,
        /// unlike the toolkit, which draws the text or the image.
        /// </summary>
        IEnumerable<Element> IDeviceView.VisibleChildren => new Element[0];
    }
}
