/*
 * Checks the first launch: the first Start shows the tutorial inside a NavigationPage, a second
 * Start on the same phone opens Login directly, and paging through the tutorial ends at Login.
 */
using Xamarin.Forms.Internals;
using Xunit;

namespace ValvaLia.Tests
{
    // The app started as the phone starts it: the device stand-in launches SplashActivity, which starts MainActivity.
    public class InicioTests : NovoAparelho
    {
        [Fact]
        public void PrimeiraVezMostraOTutorialDepoisOLogin()
        {
            Assert.StartsWith("== Tutorial ==", phone.Start());
            Assert.IsType<Views.Tutorial>(DeviceHost.CurrentPage);
            Assert.IsType<Xamarin.Forms.NavigationPage>(Xamarin.Forms.Application.Current.MainPage);

            Assert.StartsWith("== Login ==", phone.Start());
            Assert.IsType<eCommerce.Views.Login>(DeviceHost.CurrentPage);
        }

        [Fact]
        public void OTutorialTerminaNoLogin()
        {
            var tela = phone.Start();
            var segunda = phone.Do("tap PRÓXIMO");
            Assert.NotEqual(tela, segunda);
            Assert.Equal(tela, phone.Do("tap ANTERIOR"));
            // At most 10 taps, so a tutorial that never leaves its pages fails the assertions
            // instead of looping forever.
            for (int i = 0; i < 10 && tela.Contains("[PRÓXIMO]"); i++)
                tela = phone.Do("tap PRÓXIMO");

            Assert.StartsWith("== Login ==", tela);
            Assert.Contains("[Entrar]", tela);
        }
    }
}
