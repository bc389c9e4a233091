// Stand-in for Xamarin.Forms: graphics value types (plain data), brushes and the enums the views use.
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    public struct Color : IEquatable<Color>
    {
        readonly bool _set;
        readonly double _r, _g, _b, _a;

        public Color(double r, double g, double b, double a)
        {
            _set = true;
            _r = Clamp(r); _g = Clamp(g); _b = Clamp(b); _a = Clamp(a);
        }

        static double Clamp(double v) => v < 0 ? 0 : v > 1 ? 1 : v;

        public double R => _set ? _r : -1;
        public double G => _set ? _g : -1;
        public double B => _set ? _b : -1;
        public double A => _set ? _a : -1;
        public bool IsDefault => !_set;

        public static Color Default => default(Color);
        public static Color Transparent => new Color(1, 1, 1, 0);
        public static Color Black => FromRgb(0, 0, 0);
        public static Color White => FromRgb(255, 255, 255);
        public static Color Red => FromRgb(255, 0, 0);
        public static Color Green => FromRgb(0, 128, 0);
        public static Color Gray => FromRgb(128, 128, 128);
        public static Color LightGray => FromRgb(211, 211, 211);
        public static Color DarkGray => FromRgb(169, 169, 169);

        public static Color FromRgb(int r, int g, int b) => FromRgba(r, g, b, 255);
        public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);

        public static Color FromHex(string hex)
        {
            var h = (hex ?? "").Trim().TrimStart('#');
            if (h.Length == 3 || h.Length == 4) h = string.Concat(h.Select(c => new string(c, 2)));
            if ((h.Length != 6 && h.Length != 8) || !uint.TryParse(h, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v))
                return Default;
            int a = h.Length == 8 ? (int)(v >> 24) : 255;
            return FromRgba((int)(v >> 16) & 255, (int)(v >> 8) & 255, (int)v & 255, a);
        }

        // A colour from "#hex" or a colour name (any case), Default when unknown.
        internal static Color Parse(string s)
        {
            s = (s ?? "").Trim();
            if (s.StartsWith("#")) return FromHex(s);
            var p = typeof(Color).GetProperty(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            return p != null && p.PropertyType == typeof(Color) ? (Color)p.GetValue(null) : Default;
        }

        public string ToHex()
        {
            int c(double v) => (int)Math.Round(v * 255);
            return $"#{c(A):X2}{c(R):X2}{c(G):X2}{c(B):X2}";
        }

        public bool Equals(Color o) => _set == o._set && _r == o._r && _g == o._g && _b == o._b && _a == o._a;
        public override bool Equals(object obj) => obj is Color c && Equals(c);
        public override int GetHashCode() => HashCode.Combine(_set, _r, _g, _b, _a);
        /// <summary>
        /// ToString gives "Default" or the #AARRGGBB hex here, for example Red, built as
        /// FromRgb(255, 0, 0), prints "#FFFF0000", unlike Xamarin.Forms, which writes a bracketed
        /// list of A, R, G, B, hue, saturation and luminosity.
        /// </summary>
        public override string ToString() => IsDefault ? "Default" : ToHex();
    }

    public struct Thickness : IEquatable<Thickness>
    {
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }

        public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);
        public bool Equals(Thickness o) => Left == o.Left && Top == o.Top && Right == o.Right && Bottom == o.Bottom;
        public override bool Equals(object obj) => obj is Thickness t && Equals(t);
        public override int GetHashCode() => HashCode.Combine(Left, Top, Right, Bottom);
    }

    public struct Point
    {
        public Point(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    /// <summary>
    /// Size has only Width here and no constructor to set it, so every Size has Width 0, unlike
    /// Xamarin.Forms, where a Size carries both a Width and a Height given to its constructor.
    /// </summary>
    public struct Size
    {
        public double Width { get; }
        public static Size Zero => new Size();
    }

    public struct Rectangle
    {
        public Rectangle(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct CornerRadius
    {
        public CornerRadius(double uniformRadius) : this(uniformRadius, uniformRadius, uniformRadius, uniformRadius) { }
        public CornerRadius(double topLeft, double topRight, double bottomLeft, double bottomRight)
        { TopLeft = topLeft; TopRight = topRight; BottomLeft = bottomLeft; BottomRight = bottomRight; }
        public double TopLeft { get; }
        public double TopRight { get; }
        public double BottomLeft { get; }
        public double BottomRight { get; }
    }

    public enum GridUnitType { Absolute, Star, Auto }

    public struct GridLength
    {
        public GridLength(double value) : this(value, GridUnitType.Absolute) { }
        public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public static GridLength Auto => new GridLength(1, GridUnitType.Auto);
        public static GridLength Star => new GridLength(1, GridUnitType.Star);
        public static implicit operator GridLength(double absoluteValue) => new GridLength(absoluteValue);
    }

    public enum LayoutAlignment { Start, Center, End, Fill }

    public struct LayoutOptions
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }
        public LayoutAlignment Alignment { get; set; }
        public bool Expands { get; set; }
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
    }

    public abstract class Brush : Element { }

    public class SolidColorBrush : Brush
    {
        /// <summary>
        /// The color argument is dropped here and the brush keeps no color, unlike Xamarin.Forms,
        /// where SolidColorBrush stores it in its Color property.
        /// </summary>
        public SolidColorBrush(Color color) { }
    }

    [ContentProperty(nameof(GradientStops))]
    public abstract class GradientBrush : Brush
    {
        public GradientStopCollection GradientStops { get; } = new GradientStopCollection();
    }

    public class GradientStopCollection : ObservableCollection<GradientStop> { }

    public class LinearGradientBrush : GradientBrush
    {
        public static readonly BindableProperty EndPointProperty = BindableProperty.Create(nameof(EndPoint), typeof(Point), typeof(LinearGradientBrush), new Point(1, 1));
        public Point EndPoint { get => (Point)GetValue(EndPointProperty); set => SetValue(EndPointProperty, value); }
    }

    public class GradientStop : Element
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(GradientStop), Color.Default);
        public static readonly BindableProperty OffsetProperty = BindableProperty.Create(nameof(Offset), typeof(float), typeof(GradientStop), 0f);
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public float Offset { get => (float)GetValue(OffsetProperty); set => SetValue(OffsetProperty, value); }
    }

    public interface IVisual { }

    public static class VisualMarker
    {
        sealed class Marker : IVisual { }
        public static IVisual Default { get; } = new Marker();
        public static IVisual Material { get; } = new Marker();
        public static IVisual MatchParent { get; } = new Marker();
    }

    public sealed class Keyboard
    {
        Keyboard() { }
        public static Keyboard Default { get; } = new Keyboard();
        public static Keyboard Text { get; } = new Keyboard();
        public static Keyboard Numeric { get; } = new Keyboard();
        public static Keyboard Email { get; } = new Keyboard();
        public static Keyboard Telephone { get; } = new Keyboard();
    }

    public class Easing { }

    [Flags] public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }
    public enum TextDecorations { None, Strikethrough }
    public enum TextAlignment { Start, Center, End }
    public enum TextType { Text, Html }
    public enum LineBreakMode { NoWrap, WordWrap, CharacterWrap, TailTruncation }
    public enum Aspect { AspectFit, AspectFill, Fill }
    public enum StackOrientation { Vertical, Horizontal }
    public enum ScrollOrientation { Vertical, Horizontal }
    public enum ScrollBarVisibility { Default, Never }
    public enum ScrollToPosition { MakeVisible, Start }
    public enum ReturnType { Default, Done, Next }
    public enum SeparatorVisibility { Default, None }
    public enum ListViewSelectionMode { None, Single }
    public enum SelectionMode { None, Single }
    public enum ToolbarItemOrder { Default, Primary }
    public enum NamedSize { Default, Micro, Small, Medium, Large, Body, Title }
    public enum GestureStatus { Started, Running, Completed }
    public enum OpenSwipeItem { LeftItems, RightItems }
    public enum AbsoluteLayoutFlags { None, PositionProportional, All }
}
