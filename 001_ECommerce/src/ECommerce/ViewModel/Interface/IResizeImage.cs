/*
 * Resizes image bytes to a width and height; Android registers ResizeImage.
 */
namespace eCommerce.ViewModel.Interface
{
    public interface IResizeImage
    {
        byte[] Resize(byte[] imageData, int width, int height, bool inCamera);
    }
}
