using Android.App;
using eCommerce.ViewModel.Interface;

namespace ValvaLia.Droid.CustomRendereres
{
    public class CloseApplication : ICloseApplication
    {
        public void Close()
        {
            var activity = (Activity)MainActivity.Instance;
            activity.FinishAffinity();
        }
    }
}
