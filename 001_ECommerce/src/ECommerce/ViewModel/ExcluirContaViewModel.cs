/*
 * Deletes the user's account after checking the password typed into Senha and asking the user to
 * confirm, reporting each outcome with a message.
 */
using System;
using eCommerce.ViewModel;
using Util;
using Command = Xamarin.Forms.Command;
using Api;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Model;


namespace eCommerce.ViewModel
{
    public class ExcluirContaViewModel : ViewModelBase
    {

        #region PROPERTIES

        private string senha;
        public string Senha
        {
            get => senha;
            set
            {
                senha = value;
                Notify(nameof(Senha));
            }
        }

       private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                Notify(nameof(IsBusy));
            }
        }

        #endregion
        #region CONSTRUTOR
        public ExcluirContaViewModel()
        {

        }

        #endregion


        /// <summary>
        /// Hashes Senha with Rotinas.SHA1 and compares the result with usuario.Senha, so the user
        /// passed in must carry the hashed password. A mismatch shows an error, and declining the
        /// prompt does nothing. A confirmed deletion shows a success message and then navigates to
        /// login.
        /// </summary>
        public async Task ExcluirConta(Model.Usuario usuario)
        {
            try
            {
                if (IsBusy)
                    return;

                IsBusy = true;

                string senhaCript = Rotinas.SHA1(Senha);

                if (usuario.Senha == senhaCript)
                {
                    // Se for igual Chamo Exclusão da Conta
                    bool result = await Global.MessageService.ShowMessageYesNoAsync("Tem certeza que deseja excluir sua conta?", "Excluir Conta");

                    if (result)
                    {
                        await Api.Usuario.DeleteUsuarioPostAsync();

                        await Global.MessageService.ShowMessageAsync("Conta excluída com sucesso! ", "Conta");

                        await Global.NavigationService.NavigateToLogin();
                    }
                }
                else
                {
                    // Se for diferente exibo Mensagem  
                    await Global.MessageService.ShowMessageAsync("Senha inválida!", "Ops!");
                }


            }
            catch (Exception ex)
            {
                // Errors from hashing, the prompt, the delete call or navigation are shown here,
                // and finally clears IsBusy whether deletion succeeds or fails.
                await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
            }
            finally
            {
                IsBusy = false;
            }
        }

    }
}
