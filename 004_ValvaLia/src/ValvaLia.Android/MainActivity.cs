/*
 * Android activity that stores itself in Instance, initializes Forms and registers the platform
 * services that the shared code resolves through DependencyService. It then starts App with two
 * string extras from its launching intent. The assembly attribute maps CustomPicker to
 * CustomPickerRenderer.
 */
using Android.App;
using Android.OS;
using eCommerce.CustomRenderes;
using eCommerce.ViewModel.Interface;
using ValvaLia.Droid.CustomRenderes;
using ValvaLia.Droid.CustomRendereres;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomPicker), typeof(CustomPickerRenderer))]

namespace ValvaLia.Droid
{
    [Activity(Theme = "@style/MainTheme", Icon = "@drawable/icon")]
    public class MainActivity : FormsAppCompatActivity
    {
        public static MainActivity Instance { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Instance = this;
            // Forms must be initialized before any registration or LoadApplication below uses it.
            Forms.Init(this, savedInstanceState);
            DependencyService.Register<ICloseApplication, CloseApplication>();
            DependencyService.Register<IQrCode, QrCode>();
            DependencyService.Register<IResizeImage, ResizeImage>();
            DependencyService.Register<IAppVersionAndBuild, AppVersionAndBuild>();
            // Each extra is null when the launching intent does not carry it.
            LoadApplication(new App(Intent.GetStringExtra("codigoNotificacao"), Intent.GetStringExtra("tipoNotificacao")));
        }
    }

    public class AppVersionAndBuild : IAppVersionAndBuild
    {
    }
}
