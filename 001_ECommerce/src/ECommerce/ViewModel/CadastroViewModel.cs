/*
 * Backs the sign-up and profile-edit screen. The view binds to Cliente, DtNascimento and
 * ConcordaTermos, and CadastrarCommand runs Cadastrar. Cadastrar first normalises and checks the
 * form through ValidaCamposCliente, then either updates an existing client or creates a new one
 * and logs it in. Every validation or API failure is raised as an exception whose message is shown
 * in an error dialog. IsBusy is shared between the command and the view, so taps made while a
 * request is pending are ignored.
 */
using Model;
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using Util;
using Xamarin.Forms;

namespace eCommerce.ViewModel
{
    public class CadastroViewModel : ViewModelBase
    {
        #region Campos
        bool concordaTermos;
        string dtNascimento;
        /// <summary>
        /// Model edited in place by the form; validation writes normalised values back into it
        /// before it is sent: the digits-only document, the parsed birth date and the phone.
        /// </summary>
        private Cliente cliente;
        private bool _isBusy;

        #endregion
        #region Comandos
        public ICommand CadastrarCommand { get; set; }
        public ICommand TermosDeUsoCommand { get; set; }

        #endregion
        #region Propriedades
        public bool ConcordaTermos
        {
            get { return concordaTermos; }
            set
            {
                concordaTermos = value;
                Notify(nameof(ConcordaTermos));
            }
        }

        public string DtNascimento
        {
            get { return dtNascimento; }
            set
            {
                dtNascimento = value;
                Notify(nameof(DtNascimento));
            }
        }
        public Cliente Cliente
        {
            get { return cliente; }
            set
            {
                cliente = value;
                Notify(nameof(Cliente));
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                Notify(nameof(IsBusy));
            }
        }
        #endregion

        public CadastroViewModel(Cliente cliente)
        {
            CadastrarCommand = new Command(async () => await Cadastrar());
            TermosDeUsoCommand = new Command(async () => await Global.NavigationService.NavigateToTermosDeUso());
            Cliente = cliente;
            // Shown as text so the user can type it. It uses the same dd/MM/yyyy pattern that
            // ValidaCamposCliente parses back, and it is null when no birth date is set.
            DtNascimento = Cliente.Nascimento?.ToString("dd/MM/yyyy");
        }

        private void ValidaCamposCliente()
        {
            // Strips punctuation so that length decides the document type. A formatted CPF leaves
            // 11 digits and is checked as a CPF; a formatted CNPJ leaves 14 digits and sets
            // inCNPJ.
            Cliente.Cpf = Rotinas.RetiraCaracteresNaoNumericos(Cliente.Cpf);
            if (Cliente.Cpf.Length > 11)
            {
                Cliente.inCNPJ = true;
            }
            else
            {
                Cliente.inCNPJ = false;
            }

            // Document, password, e-mail and terms checks run only for a new registration; when
            // EmEdicao is set, only the birth date and phone below are checked.
            if (!Cliente.EmEdicao)
            {
                if (Cliente.Cpf.Length > 11)
                {
                    if (!Rotinas.CnpjValido(Cliente.Cpf))
                        throw new Exception("Informe um CNPJ válido!");
                }
                else
                {
                    if (!Rotinas.CpfValido(Cliente.Cpf))
                        throw new Exception("Informe um CPF válido!");
                }

                if (string.IsNullOrEmpty(Cliente.Senha))
                    throw new Exception("Informe uma senha!");

                if (Cliente.Senha != Cliente.Confirmacao)
                    throw new Exception("Senhas não conferem!");

                // Length is counted in characters, so "12345" passes while "123" throws.
                if (Cliente.Senha.Length < 4 || Cliente.Senha.Length > 8)
                    throw new Exception("A senha deve ter entre 4 e 8 números!");

                if (!Rotinas.EmailValido(Cliente.Email))
                    throw new Exception("Informe um e-mail válido");

                if (Cliente.Email != Cliente.EmailConfirmacao)
                    throw new Exception("E-mails não conferem!");

                if (!ConcordaTermos)
                    throw new Exception("É necessário concordar com os termos de uso!");
            }

            // An empty date is allowed and leaves Nascimento untouched. Otherwise the text must
            // match dd/MM/yyyy exactly: "05/03/1990" becomes 5 March 1990, while "5/3/1990"
            // throws.
            if (!String.IsNullOrEmpty(DtNascimento))
            {
                DateTime dtout;
                if (DateTime.TryParseExact(DtNascimento, "dd/MM/yyyy",
                                      CultureInfo.InvariantCulture, DateTimeStyles.None, out dtout))
                {
                    Cliente.Nascimento = dtout;
                }
                else
                {
                    throw new Exception("Informe uma data de nascimento válida!");
                };
            }

            // A missing phone is stored as the literal "0"; any other value is reduced to digits
            // and must pass CelularValido.
            if (String.IsNullOrEmpty(Cliente.Celular) || Cliente.Celular == "0")
            {
                Cliente.Celular = "0";
            }
            else
            {
                Cliente.Celular = Rotinas.RetiraCaracteresNaoNumericos(Cliente.Celular);

                if (!Rotinas.CelularValido(Cliente.Celular))
                    throw new Exception("Informe um número de celular com DDD!");
            }
        }

        private async Task Cadastrar()
        {
            // Ignores a second tap while a request runs. The finally block clears IsBusy even when
            // validation throws.
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                ValidaCamposCliente();

                if (Cliente.EmEdicao)
                {
                    // When editing, a filled photo is uploaded through its own call and Foto is
                    // then cleared, so the profile PUT carries no photo data.
                    if (!String.IsNullOrEmpty(Cliente.Foto?.Foto))
                        await Api.Cliente.FotoPutAsync(Cliente); //atualiza a foto se estiver preenchida.

                    Cliente.Foto = null;
                    await Api.Cliente.CadastrarPutAsync(Cliente);
                    await Global.NavigationService.NavigateToFecharUltimaPage();
                }
                else
                {
                    // The returned client supplies the e-mail, password and company code used by
                    // Logar, and the main tab page opens only when login returns a non-null
                    // result. A null registration result leaves the user on this page.
                    var clienteCadastrado = await Api.Cliente.CadastrarPostAsync(Cliente);
                    if (clienteCadastrado != null)
                    {
                        if (await Logar(clienteCadastrado.Email, clienteCadastrado.Senha, clienteCadastrado.CdEmpresa.Value) != null)
                        {
                            await Global.NavigationService.NavigateToTabMainPage(false);
                        }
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
    }
}
