/*
 * Shows a paged tutorial, one image and caption per step, and ends it in one of two ways depending
 * on the constructor flag. Back and Next buttons move the posicao index and redraw the page. Next
 * on the last step, or the close tap, runs FecharTutorial. On a first run, that method re-posts a
 * locally stored user to the API and opens the main tabs, or sends the app to login. Otherwise it
 * just closes the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using eCommerce;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ValvaLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Tutorial : ContentPage
    {
        /// <summary>
        /// Each key is an image source and its value is the caption shown with it; Count gives the
        /// number of steps, six here.
        /// </summary>
        readonly Dictionary<string, string> tutorial;
        /// <summary>
        /// Zero-based step index, starting at 0; the handlers keep it between 0 and Count - 1.
        /// </summary>
        int posicao;
        readonly bool _primeiraVez;

        public Tutorial(bool primeiraVez)
        {
            InitializeComponent();

            _primeiraVez = primeiraVez;

            tutorial = new Dictionary<string, string>
            {
                { "Tutorial1.png", "Bem-vindo ao novo aplicativo do Loja Exemplo. Veja como utilizar nossa nova plataforma." },
                { "Tutorial2.png", "Tocando no sino você terá acesso ao resumo de notificações. Vendo tudo que foi recebido e se foi lido ou não." },
                { "Tutorial3.png", "Usando o menu principal você pode ter acesso a todas as funcionalidades do app de forma rápida e intuitiva." },
                { "Tutorial4.png", "Acessando a área Clube, veja seus pontos, troque por brindes, acesse os possíveis descontos ativados e possíveis valores de cashback recebidos." },
                { "Tutorial5.png", "Tocando em comprar você poderá navegar em nossas seções, ver produtos em promoções e, caso já esteja logado, fazer suas compras com segurança." },
                { "Tutorial6.png", "Tudo pronto, vamos começar?" },
            };

            // Draws the first step, since posicao is still 0.
            VoltarOuAvancarTutorial();
        }

        void ButtonAnterior_Clicked(object sender, EventArgs e)
        {
            // On the first step Back does nothing.
            if (posicao > 0)
            {
                posicao--;
                VoltarOuAvancarTutorial();
            }
        }

        async void ButtonProximo_Clicked(object sender, EventArgs e)
        {
            // On the last step (index 5 of 6), Next closes the tutorial instead of advancing, so
            // posicao never runs past the end.
            if (posicao == tutorial.Count() - 1)
            {
                await FecharTutorial();
            }
            else
            {
                posicao++;
                VoltarOuAvancarTutorial();
            }
        }

        async Task FecharTutorial()
        {
            if (_primeiraVez)
            {
                try
                {
                    // Disabling both buttons during the async work stops further taps from
                    // changing the step mid-close.
                    activityIndicator.IsVisible = true;
                    activityIndicator.IsRunning = true;
                    btnAnterior.IsEnabled = false;
                    btnProximo.IsEnabled = false;

                    var usuario = Util.Global.IUsuario.BuscarUsuarioLocal();

                    // With no stored user there is nothing to re-post, so the app goes straight to
                    // login.
                    if (usuario != null)
                    {
                        usuario = await Api.Usuario.UsuarioPostAsync(usuario, false);
                        Global.UsuarioGlobal = usuario;
                        Global.FirebaseTokenPost(true);
                        await Global.NavigationService.NavigateToTabMainPage(false);
                    }
                    else
                    {
                        await Global.NavigationService.NavigateToLogin();
                    }
                }
                catch(Exception ex)
                {
                    // Any failure in the lookup, post or navigation deletes the stored user and
                    // sends the app to login with the exception text.
                    Util.Global.IUsuario.ExcluirUsuarioLocal();
                    await Global.MessageService.ShowMessageAsync($"Sessão expirada, por favor refaça o login!\n" + ex.Message, "Login");
                    await Global.NavigationService.NavigateToLogin();
                }
                finally
                {
                    // Runs even after navigation succeeds, restoring the indicator and buttons.
                    activityIndicator.IsVisible = false;
                    activityIndicator.IsRunning = false;
                    btnAnterior.IsEnabled = true;
                    btnProximo.IsEnabled = true;
                }
            }
            else
            {
                await Global.NavigationService.NavigateToFecharUltimaPage();
            }
        }

        void VoltarOuAvancarTutorial()
        {
            texto.IsVisible = false;

            btnAnterior.IsVisible = false;
            btnProximo.IsVisible = false;

            // ElementAt walks the dictionary to its posicao-th entry; posicao 2 yields
            // Tutorial3.png and its caption.
            var tutorialPosicao = tutorial.ElementAt(posicao);

            imagem.Source = tutorialPosicao.Key;
            texto.Text = tutorialPosicao.Value;

            texto.IsVisible = true;

            btnAnterior.IsVisible = true;
            btnProximo.IsVisible = true;
        }

        /// <summary>
        /// Lets the user close from any step, taking the same path as Next on the last step.
        /// </summary>
        async void FecharTutorial_Tapped(object sender, EventArgs e)
        {
            await FecharTutorial();
        }
    }
}
