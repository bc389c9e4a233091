/*
 * Fills a header (avatar, name and email) and turns taps on menu items into navigation calls. The
 * constructor binds a TabMaisViewModel and starts BuscarDadosCliente without awaiting it, so the
 * header is filled after the view is built. The _IsConvidado flag, fixed at construction, picks
 * each handler's path: in that mode most handlers call VerificarAcessoUsuarioConvidado instead of
 * navigating, while a few navigate either way. The Cliente that the load stores on the view model
 * is read again by MeuPerfil_Tapped.
 */
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using eCommerce.ViewModel;
using Xamarin.Forms.Internals;

namespace eCommerce.Views
{
    [XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class TabMais : ContentView
    {
        private readonly TabMaisViewModel tabMaisViewModel;
        /// <summary>
        /// Set once in the constructor and read by the loader and most tap handlers, so switching
        /// mode needs a new instance of the view.
        /// </summary>
        private readonly bool _IsConvidado;
        public TabMais(bool isConvidado)
        {
            // Must run before BuscarDadosCliente, because avatar, nomeCliente and emailCliente are
            // created here.
            InitializeComponent();
            _IsConvidado = isConvidado;
            tabMaisViewModel = new TabMaisViewModel();
            BindingContext = tabMaisViewModel;
            // Fire-and-forget, since the method is async void: the constructor returns before the
            // client data arrives.
            BuscarDadosCliente();
        }

        /// <summary>
        /// Callers cannot await this method or catch its errors, so every failure inside the try
        /// ends in the message dialog.
        /// </summary>
        private async void BuscarDadosCliente()
        {
            try
            {
                if (_IsConvidado)
                {
                    // In this mode no client data is fetched: the avatar shows a font glyph tinted
                    // with the view model's CorLetra, and the labels get fixed text.
                    avatar.Source = new FontImageSource()
                    {
                        FontFamily = "Solidcon",
                        Size = 24,
                        Color = Color.FromHex(tabMaisViewModel.CorLetra),
                        Glyph = "\ue911"
                    };
                    avatar.Aspect = Aspect.AspectFit;
                    nomeCliente.Text = "Convidado";
                    emailCliente.Text = "Faça seu login ou cadastre-se.";
                }
                else
                {
                    // Cliente is read only after this await. If it is still null, the next line
                    // throws and the catch shows the message.
                    await tabMaisViewModel.BuscaDadosCliente();

                    // Initials are always set first and remain visible unless a photo string is
                    // present below.
                    avatar.Text = tabMaisViewModel.Cliente.IniciaisDoNome;

                    if (!string.IsNullOrEmpty(tabMaisViewModel.Cliente.Foto?.Foto))
                    {
                        // Only the exact PNG data-URI prefix is stripped; the rest is taken as
                        // Base64.
                        var img64 = tabMaisViewModel.Cliente.Foto.Foto.Replace("data:image/png;base64,", "") ?? "";
                        // Decoding runs inside the stream factory, so it happens when the image
                        // loads, not at this line.
                        avatar.Source = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(img64)));
                        // Fill suits a photo, while the guest glyph above uses AspectFit.
                        avatar.Aspect = Aspect.AspectFill;
                    }

                    nomeCliente.Text = tabMaisViewModel.Cliente.Nome;
                    emailCliente.Text = tabMaisViewModel.Cliente.Email;
                }
            }
            catch (Exception ex)
            {
                // Any error from the fetch or label updates is shown with its own message under
                // the title "Erro".
                await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
            }
        }

        /// <summary>
        /// The same item serves two roles: in guest mode it opens login, otherwise it calls
        /// Deslogar.
        /// </summary>
        private async void LogOut_Tapped(object sender, EventArgs e)
        {
            if (_IsConvidado)
            {
                await Global.NavigationService.NavigateToLogin();
            }
            else
            {
                tabMaisViewModel.Deslogar();
            }
        }

        /// <summary>
        /// Same split as the other account items: in guest mode the view model's check runs instead
        /// of navigation.
        /// </summary>
        private async void MeusPedidos_Tapped(object sender, EventArgs e)
        {
            if (_IsConvidado)
            {
                tabMaisViewModel.VerificarAcessoUsuarioConvidado();
            }
            else
            {
                await Global.NavigationService.NavigateToMeusPedidos();
            }
        }

        private async void MeuPerfil_Tapped(object sender, EventArgs e)
        {
            if (_IsConvidado)
            {
                tabMaisViewModel.VerificarAcessoUsuarioConvidado();
            }
            else
            {
                // Cliente is null until the fetch completes, or if it failed; a tap in that state
                // does nothing.
                if (tabMaisViewModel.Cliente != null)
                {
                    await Global.NavigationService.NavigateToCadastro(tabMaisViewModel.Cliente);
                }
            }
        }

        private async void MeusEnderecos_Tapped(object sender, EventArgs e)
        {
            if (_IsConvidado)
            {
                tabMaisViewModel.VerificarAcessoUsuarioConvidado();
            }
            else
            {
                await Global.NavigationService.NavigateToMeusEnderecos();
            }
        }

        private async void MeusCartoes_Tapped(object sender, EventArgs e)
        {
            if (_IsConvidado)
            {
                tabMaisViewModel.VerificarAcessoUsuarioConvidado();
            }
            else
            {
                await Global.NavigationService.NavigateToMeusCartoes();
            }
        }

        private async void MeuQR_Tapped(object sender, EventArgs e)
        {
            if (_IsConvidado)
            {
                tabMaisViewModel.VerificarAcessoUsuarioConvidado();
            }
            else
            {
                await Global.NavigationService.NavigateToMeuQR();
            }
        }

        /// <summary>
        /// No guest check here, nor in TrocaDevolucao, NossasLojas, SobreNos, ComoUsar,
        /// ExcluirConta or CupomVerde.
        /// </summary>
        private async void PoliticaDePrivacidade_Tapped(object sender, EventArgs e)
        {
            await Global.NavigationService.NavigateToPoliticaDePrivacidade();
        }

        private async void TrocaDevolucao_Tapped(object sender, EventArgs e)
        {
            await Global.NavigationService.NavigateToTrocaDevolucao();
        }

        private async void TrocarSenha_Tapped(object sender, EventArgs e)
        {
            if (_IsConvidado)
            {
                tabMaisViewModel.VerificarAcessoUsuarioConvidado();
            }
            else
            {
                await Global.NavigationService.NavigateToTrocarSenha();
            }
        }

        private async void NossasLojas_Tapped(object sender, EventArgs e)
        {
            await Global.NavigationService.NavigateToNossasLojas();
        }

        private async void Notificacoes_Tapped(object sender, EventArgs e)
        {
            if (_IsConvidado)
            {
                tabMaisViewModel.VerificarAcessoUsuarioConvidado();
            }
            else
            {
                await Global.NavigationService.NavigateToNotificacoes();
            }
        }

        private async void SobreNos_Tapped(object sender, EventArgs e)
        {
            await Global.NavigationService.NavigateToSobreNos();
        }

        private async void ComoUsar_Tapped(object sender, EventArgs e)
        {
            await Global.NavigationService.NavigateToTutorial(false);
        }

        private async void ExcluirConta_Tapped(object sender, EventArgs e)
        {
            // Passes Global.UsuarioGlobal rather than the view model's Cliente, and runs in guest
            // mode as well.
            await Global.NavigationService.NavigateToExcluirContaInformativo(Global.UsuarioGlobal);
        }

        private async void CupomVerde_Tapped(object sender, EventArgs e)
        {
            await Global.NavigationService.NavigateToCupomVerde();
        }
    }
}
