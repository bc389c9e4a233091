/*
 * Changes the signed-in user's password: it checks the three fields, sends the values returned by
 * Rotinas.SHA1 for the old and new password to the API, stores the new one in the local Usuario
 * record and closes the page. Each validation failure is thrown as an Exception whose message the
 * single catch shows, so the user sees one error at a time.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Util;
using Xamarin.Forms;

namespace eCommerce.ViewModel
{
    public class TrocarSenhaViewModel : ViewModelBase
    {
        #region | Fields

        string _senhaAntiga;
        string _novaSenha;
        string _confirmaSenha;
        bool _isBusy;

        #endregion | Fields

        #region | Comandos
        public ICommand AlterarSenhaCommand { get; set; }
        #endregion | Comandos

        #region | Construtor

        public TrocarSenhaViewModel()
        {
            AlterarSenhaCommand = new Command(async () => await AlterarSenha());
        }
        #endregion | Construtor

        #region | Propriedades

        public string SenhaAntiga
        {
            get { return _senhaAntiga; }
            set
            {
                _senhaAntiga = value;
                Notify("SenhaAntiga");
            }
        }

        public string NovaSenha
        {
            get { return _novaSenha; }
            set
            {
                _novaSenha = value;
                Notify("NovaSenha");
            }
        }

        public string ConfirmaSenha
        {
            get { return _confirmaSenha; }
            set
            {
                _confirmaSenha = value;
                Notify("ConfirmaSenha");
            }
        }

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                Notify("IsBusy");
            }
        }
        #endregion | Propriedades

        #region | Métodos privados
        private async Task AlterarSenha()
        {
            if (IsBusy)
                return;

            try
            {

                if (string.IsNullOrEmpty(SenhaAntiga))
                    throw new Exception("Informe a senha antiga!");

                if (string.IsNullOrEmpty(NovaSenha))
                    throw new Exception("Informe a nova senha!");

                // Checks length only, inclusive: 3 or 9 characters fail, 4 to 8 pass.
                if (NovaSenha.Length < 4 || NovaSenha.Length > 8)
                    throw new Exception("A nova senha deve ter entre 4 e 8 números!");

                if (NovaSenha != ConfirmaSenha)
                    throw new Exception("Senhas não conferem!");

                // All comparisons use the plain text, before hashing.
                if (NovaSenha == SenhaAntiga)
                    throw new Exception("A senha nova não pode ser igual a antiga!");

                // Set only after validation, so a rejected form never toggles the busy state.
                IsBusy = true;

                var senhaAntigaCrip = Rotinas.SHA1(SenhaAntiga);

                var senhaNovaCrip = Rotinas.SHA1(NovaSenha);

                await Api.Cliente.TrocarSenhaPutAsync(senhaAntigaCrip, senhaNovaCrip);

                // The in-memory user and the local record change only after the API call succeeds,
                // so a failed call leaves both passwords unchanged.
                var data = new Dal.AcessoDados<Model.Usuario>();
                Global.UsuarioGlobal.Senha = senhaNovaCrip;

                await data.UpdateItemAsync(Global.UsuarioGlobal);

                await Global.MessageService.ShowMessageAsync("Senha alterada com sucesso!", "Senha");

                // Closes the page only on full success; after an error the user stays on the form
                // with the typed values.
                await Global.NavigationService.NavigateToFecharUltimaPage();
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
        #endregion | Métodos privados
    }
}
