using Xamarin.Forms;

namespace eCommerce
{
    // O aplicativo visto de dentro de eCommerce (App.Current é o Application.Current do app que usa esta biblioteca).
    public class App : Application
    {
        // Redesenhar o quadro tocado é trabalho da plataforma; sem tela não há o que fazer.
        public static void RasterizarTela(Frame frame)
        {
        }
    }
}
