/*
 * Base for view models. It raises PropertyChanged by name and offers shared actions: the guest
 * prompt, login, logout, leaving the app and barcode scanning. These actions work through Global's
 * services and user state.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using eCommerce.ViewModel.Interface;
using Xamarin.Forms;

namespace eCommerce.ViewModel
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        int? _qtSaldo;

        public event PropertyChangedEventHandler PropertyChanged;

        public void Notify(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public int? QtSaldo
        {
            get => _qtSaldo;
            set
            {
                _qtSaldo = value;
                Notify("QtSaldo");
            }
        }

        // O nome dos pontos do clube (recurso TxtPontos do App).
        public string TxtPontos
        {
            get
            {
                object texto = null;
                // TryGetValue leaves texto null when there is no current app or no such key. A
                // non-string value also falls back to "Pontos".
                Application.Current?.Resources?.TryGetValue("TxtPontos", out texto);
                return texto as string ?? "Pontos";
            }
        }

        public string CorLetra => Global.CorLetra;

        // O que o convidado vê quando tenta algo que é só de clientes.
        public async Task VerificarAcessoUsuarioConvidado()
        {
            if (await Global.MessageService.ShowMessageYesNoAsync("Esta opção é só para clientes cadastrados. Faça seu login ou cadastre-se.\n\nDeseja entrar agora?", "Convidado"))
                await Global.NavigationService.NavigateToLogin();
        }

        /// <summary>
        /// Login text that passes as a valid CPF is sent as bare digits in Cpf; anything else is
        /// sent trimmed in Email. The password is sent as the lowercase hex string from SHA1.
        /// </summary>
        public async Task<Model.Usuario> Logar(string email, string senha, int cdEmpresa)
        {
            var login = new Model.Usuario
            {
                Senha = Util.Rotinas.SHA1(senha),
                CdEmpresa = cdEmpresa
            };

            if (Util.Rotinas.CpfValido(email))
                login.Cpf = Util.Rotinas.RetiraCaracteresNaoNumericos(email);
            else
                login.Email = email?.Trim();

            // The returned user becomes the global user before the push token is posted, so the
            // post goes out under the new login. FirebaseTokenPost is not awaited.
            Model.Usuario usuario = await Api.Usuario.UsuarioPostAsync(login, true);
            Global.UsuarioGlobal = usuario;
            Global.FirebaseTokenPost(true);
            return usuario;
        }

        /// <summary>
        /// Clears the stored user, the in-memory user, the address and the filter. Unlike Deslogar,
        /// it does not navigate.
        /// </summary>
        public void Logout()
        {
            Global.IUsuario?.ExcluirUsuarioLocal();
            Global.UsuarioGlobal = null;
            Global.EcomEndereco = null;
            Global.EcomFiltro = null;
        }

        public async void Deslogar()
        {
            Logout();
            await Global.NavigationService.NavigateToLogin();
        }

        public async void SairDoAppPergunta()
        {
            if (await Global.MessageService.ShowMessageYesNoAsync("Deseja sair do aplicativo?", "Sair"))
                Global.Closer?.Close();
        }

        public async Task<string> ScanearCodigoDeBarras()
        {
            return await DependencyService.Get<IQrCode>().ScanAsync("Aponte a câmera para o código de barras do produto", "");
        }
    }
}
