using System;
using System.IO;
using Xamarin.Forms.Internals;
using Xunit;

namespace ValvaLia.Tests
{
    // The app started as the phone starts it: the device stand-in launches SplashActivity, which starts MainActivity.
    public class InicioTests : IDisposable
    {
        readonly Util.IUsuarioLocal usuarioLocal = Util.Global.IUsuario;

        public InicioTests()
        {
            Environment.SetEnvironmentVariable("ECOM_APP_DATA", Directory.CreateTempSubdirectory("valvalia-inicio-").FullName);
        }

        public void Dispose()
        {
            DeviceHost.Reset();
            Environment.SetEnvironmentVariable("ECOM_APP_DATA", Ambiente.PastaDados);
            Util.Global.IUsuario = usuarioLocal;
        }

        [Fact]
        public void PrimeiraVezMostraOTutorialDepoisOLogin()
        {
            var phone = new Device.Phone();

            Assert.StartsWith("== Tutorial ==", phone.Start());
            Assert.IsType<Views.Tutorial>(DeviceHost.CurrentPage);
            Assert.IsType<Xamarin.Forms.NavigationPage>(Xamarin.Forms.Application.Current.MainPage);
            Assert.Equal("Fenletia", Xamarin.Forms.Application.Current.Resources["TxtPontos"]);

            Assert.StartsWith("== Login ==", phone.Start());
            Assert.IsType<eCommerce.Views.Login>(DeviceHost.CurrentPage);
        }

        [Fact]
        public void OTutorialTerminaNoLogin()
        {
            var phone = new Device.Phone();
            var tela = phone.Start();
            var segunda = phone.Do("tap PRÓXIMO");
            Assert.NotEqual(tela, segunda);
            Assert.Equal(tela, phone.Do("tap ANTERIOR"));
            for (int i = 0; i < 10 && tela.Contains("[PRÓXIMO]"); i++)
                tela = phone.Do("tap PRÓXIMO");

            Assert.StartsWith("== Login ==", tela);
            Assert.Contains("[Entrar]", tela);
        }
    }
}
