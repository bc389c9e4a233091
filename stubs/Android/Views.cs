// Stand-in for Mono.Android's views, widgets and graphics as 004_ValvaLia uses them. Nothing is drawn:
// views keep what is set on them, and images pass their bytes through unchanged (no job resizes an image).
using System.IO;

namespace Android.Views
{
    public enum GravityFlags
    {
        Center = 17
    }

    public class View
    {
        public Android.Content.Res.ColorStateList BackgroundTintList { get; set; }

        /// <summary>
        /// Padding is dropped in this stub, unlike Android, which keeps it on the view.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom)
        {
        }
    }
}

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        public Android.Views.GravityFlags Gravity { get; set; }
    }

    public class EditText : TextView
    {
    }
}

namespace Android.Content.Res
{
    public class ColorStateList
    {
        public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList();
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public static Color Transparent => new Color();
    }

    public class Matrix
    {
        public bool PostRotate(float degrees) => true;
    }

    public class Bitmap
    {
        readonly byte[] data;

        Bitmap(byte[] data) => this.data = data;

        public int Width { get; private set; }
        public int Height { get; private set; }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
            => new Bitmap(src.data) { Width = dstWidth, Height = dstHeight };

        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
            => new Bitmap(source.data) { Width = width, Height = height };

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            stream.Write(data, 0, data.Length);
            return true;
        }

        public void Recycle()
        {
        }

        internal static Bitmap FromBytes(byte[] data, int offset, int length)
            => new Bitmap(data[offset..(offset + length)]);

        public sealed class CompressFormat
        {
            CompressFormat()
            {
            }

            public static CompressFormat Png { get; } = new CompressFormat();
        }
    }

    public static class BitmapFactory
    {
        /// <summary>
        /// Options are ignored, and the result reports a Width and Height of 0, unlike Android,
        /// which reads the size from the image.
        /// </summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
            => Bitmap.FromBytes(data, offset, length);

        public class Options
        {
            public bool InPurgeable { get; set; }
        }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable
    {
    }
}
