/*
 * Drives the login screen: password login, guest login, password reset and a jump to sign-up, each
 * exposed to the view as a command. Every action except sign-up checks IsBusy first and sets it
 * while awaiting the API, so a second tap during a request is ignored. Both login paths clear
 * Global.EcomEndereco before calling the API, then move on through Global.NavigationService. Their
 * failures are shown through Global.MessageService instead of reaching the view.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace eCommerce.ViewModel
{
    public class LoginViewModel : ViewModelBase
    {
        private string email;
        private string senha;
        /// <summary>
        /// Re-entry guard shared by the reset, login and guest actions; it is written only through
        /// the IsBusy setter, so the view is notified of each change.
        /// </summary>
        bool _isBusy = false;
        private readonly int CdEmpresa;
        public string Email
        {
            get => email;
            set
            {
                email = value;
                Notify("Email");
            }
        }
        public string Senha
        {
            get => senha;
            set
            {
                senha = value;
                Notify("Senha");
            }
        }
        public ICommand LoginCommand { get; set; }
        public ICommand CadastroCommand { get; set; }
        public ICommand SenhaCommand { get; set; }
        public ICommand ConvidadoLoginCommand { get; set; }
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }

            set
            {
                _isBusy = value;
                Notify("IsBusy");
            }
        }

        /// <summary>
        /// Besides wiring the commands, construction itself calls Logout and then
        /// Global.FirebaseTokenPost(false), so both run each time this view model is created.
        /// </summary>
        public LoginViewModel(int cdEmpresa)
        {
            CdEmpresa = cdEmpresa;
            LoginCommand = new Xamarin.Forms.Command(async () => await FazerLogin());
            CadastroCommand = new Xamarin.Forms.Command(Cadastrar);
            SenhaCommand = new Xamarin.Forms.Command(EsqueciSenha);
            ConvidadoLoginCommand = new Xamarin.Forms.Command(ConvidadoLogin);

            Logout();

            Global.FirebaseTokenPost(false);
        }

        async void EsqueciSenha()
        {
            if (IsBusy)
                return;

            // The one field may hold an e-mail or a CPF; the request is refused only when the text
            // passes neither check.
            if (!Util.Rotinas.EmailValido(Email) && !Util.Rotinas.CpfValido(Email))
            {
                await Global.MessageService.ShowMessageAsync("Favor informar um e-mail ou CPF válido!", "Redefinir senha");
                return;
            }

            if (!await Global.MessageService.ShowMessageYesNoAsync("Uma nova senha será enviada ao email cadastrado, a senha atual será descartada. \n\n Deseja continuar?", "Redefinir senha"))
                return;

            // Starts as the success text and is overwritten in the catch, so the finally block
            // shows whichever applies, after the busy flag is cleared.
            string msg = "A sua nova senha foi enviada com sucesso para o e-mail cadastrado!";

            IsBusy = true;
            try
            {
                await Api.Cliente.GerarSenhaGetAsync(CdEmpresa, Email);
            }
            catch (Exception ex)
            {
                // Verificando se a mensagem veio da API
                if (ex.Source == "Lormetia_API")
                {
                    // An exception whose Source matches that marker carries text meant for the
                    // user, so it is shown as is; any other failure gets the generic text.
                    msg = ex.Message;
                }
                else
                {
                    msg = "Não foi possível redefinir a senha.";
                }
            }
            finally
            {
                IsBusy = false;
                await Global.MessageService.ShowMessageAsync(msg, "Redefinir senha");
            }
        }
        async Task FazerLogin()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // The selected address is reset before every attempt, even one that then fails.
                Global.EcomEndereco = null;

                // A null result skips all navigation, and this method shows no message for it.
                Model.Usuario usuario = await Logar(Email, Senha, CdEmpresa);

                if (usuario != null)
                {
                    // Orders waiting for a review come first: a non-empty list opens the review
                    // page, while null or empty goes to the main tabs with false.
                    List<Model.EcomPedidoPesquisa> lstPedidos = await Api.Ecommerce.PedidoParaAvaliacaoGetAsync();

                    if (lstPedidos != null && lstPedidos.Count > 0)
                    {
                        await Global.NavigationService.NavigateToAvaliacaoPedido(lstPedidos);
                    }
                    else
                    {
                        await Global.NavigationService.NavigateToTabMainPage(false);
                    }
                }
            }
            catch (Exception ex)
            {
                await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
            }
            finally
            {
                IsBusy = false;
            }
        }
        async void Cadastrar()
        {
            try
            {
                // No busy guard here, so it can run while a login is in progress; null is passed
                // as the page argument.
                await Global.NavigationService.NavigateToCadastro(null);
            }
            catch (Exception ex)
            {
                await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
            }
        }
        async void ConvidadoLogin()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                Global.EcomEndereco = null;

                // Creates a guest account with fixed credentials and IsConvidado set, using
                // Global.CdEmpresa rather than the CdEmpresa field. The returned user becomes
                // Global.UsuarioGlobal and the main tabs open with true.
                Model.Usuario UsuarioConvidado = await Api.Usuario.UsuarioPostAsync(new Model.Usuario
                {
                    Nome = "lormetia",
                    Senha = "GUEST_PASSWORD_HASH_PLACEHOLDER",
                    IsConvidado = true,
                    CdEmpresa = Global.CdEmpresa
                }, false);

                if (UsuarioConvidado != null)
                {
                    Global.UsuarioGlobal = UsuarioConvidado;
                    await Global.NavigationService.NavigateToTabMainPage(true);
                }
            }
            catch (Exception ex)
            {
                await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
            }
            finally
            {
                IsBusy = false;
            }
        }

    }
}
