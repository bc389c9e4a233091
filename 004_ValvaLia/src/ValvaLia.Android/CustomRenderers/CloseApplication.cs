/*
 * Closes the app by finishing MainActivity.Instance and every activity beneath it in its task.
 */
using eCommerce.ViewModel.Interface;

namespace ValvaLia.Droid.CustomRendereres
{
    public class CloseApplication : ICloseApplication
    {
        public void Close()
        {
            MainActivity.Instance.FinishAffinity();
        }
    }
}
