/*
 * Launcher splash activity that forwards to MainActivity, copying any incoming intent extras and
 * suppressing the transition animation. NoHistory drops it from the back stack once it is left.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;

namespace ValvaLia.Droid
{
    [Activity(Theme = "@style/Theme.Splash", Icon = "@drawable/icon", NoHistory = true, MainLauncher = true)]
    public class SplashActivity : Android.App.Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var intent = new Intent(this, typeof(MainActivity));

            if (Intent.Extras != null)
            {
                intent.PutExtras(Intent.Extras);
                intent.GetStringExtra("exibicao");
            }

            // NoAnimation makes the handover to MainActivity happen without a visible transition.
            intent.AddFlags(ActivityFlags.NoAnimation); 
             
            StartActivity(intent);
        }
    }
}
