/*
 * Platform contract to close the app; Android registers CloseApplication for it.
 */
namespace eCommerce.ViewModel.Interface
{
    public interface ICloseApplication
    {
        void Close();
    }
}
