/*
 * Decodes image bytes, scales them to fit the given width or height while keeping the aspect
 * ratio, rotates them by -90 degrees when inCamera is set, and re-encodes them as full-quality
 * PNG. Each intermediate bitmap is recycled once a different one replaces it.
 */
using System.IO;
using Android.Graphics;
using eCommerce.ViewModel.Interface;
using Bitmap = Android.Graphics.Bitmap;

namespace ValvaLia.Droid.CustomRenderes
{
    public class ResizeImage : IResizeImage
    {
        public byte[] Resize(byte[] imageData, int width, int height, bool inCamera)
        {
            BitmapFactory.Options Options = new BitmapFactory.Options  
            {    
                InPurgeable = true  
            };  

            var bitmap = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length, Options);  
            var sourceHeight = bitmap.Height;  
            var sourceWidth = bitmap.Width;  

            float newHeight, newWidth;
            int parentHeight = height;
            int parentWidth = width;  
  
            // The longer side decides which bound applies. A 3000x4000 portrait with height 800
            // gives a ratio of 5, so the result is 600x800. Landscape and square images are bound
            // by width instead.
            if (sourceHeight > sourceWidth)
            {  
                newHeight = parentHeight;  
                float ratio = (float)sourceHeight / parentHeight;  
                newWidth = sourceWidth / ratio;  
            }  
            else  
            {  
                newWidth = parentWidth;  
                float ratio = (float)sourceWidth / parentWidth;  
                newHeight = sourceHeight / ratio;  
            }

            Bitmap resized = Bitmap.CreateScaledBitmap(bitmap, (int)newWidth, (int)newHeight, true);
            // CreateScaledBitmap can return the source itself when the sizes already match, so the
            // source is recycled only if a new bitmap was made.
            if (resized != bitmap)
                bitmap.Recycle();

            Matrix matrix = new Matrix();
            if (inCamera)
            {
                matrix.PostRotate(-90);
            }
            
            Bitmap rotatedBitmap = Bitmap.CreateBitmap(resized, 0, 0, resized.Width, resized.Height, matrix, true);
            if (rotatedBitmap != resized)
                resized.Recycle();
            
            using MemoryStream stream = new MemoryStream();
            rotatedBitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
            rotatedBitmap.Recycle();
            return stream.ToArray();
        }
    }
}
