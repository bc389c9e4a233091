/*
 * Drives the "more" tab: it shows the app version, loads the signed-in customer and runs a
 * two-step flow for sharing a discount with another customer identified by CPF. NextCommand moves
 * from the CPF step (validate, look up the recipient, show the name) to the validity step, where a
 * second press calls DarDesconto and, on success, ResetaPropertsCompartilhar returns the form to
 * the CPF step. Both steps share the IsBusy flag, and the active step is read from the IsVisible
 * of the two EntryPage panels. QrCode fills the CPF entry from a scanned code, and the discount
 * flags come from Global.UsuarioGlobal at construction.
 */
using eCommerce.ViewModel.Interface;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Essentials;
using Model;
using Util;

namespace eCommerce.ViewModel
{
    public class TabMaisViewModel : ViewModelBase
    {
        string _versao;
        Cliente cliente;
        bool podeDarDesconto;
        decimal? prDesconto;

        #region | Compartilhar
        string _nomeClienteDestino;
        EntryPage _cpfDestino;
        EntryPage _validade;
        string _textoBotao;
        #endregion | Compartilhar

        #region | Propriedades

        bool _isBusy;

        bool _compartilharIsExpanded;

        bool _usaEcommerce;
        #endregion Propriedades

        #region | Comandos
        public ICommand QrCodeCommand { get; set; }

        #endregion | Comandos

        #region | Classes

        /// <summary>
        /// Groups a panel, its input field and an error or info label, so each step of the sharing
        /// form can be shown, read and annotated through one object.
        /// </summary>
        public class EntryPage
        {
            /// <summary>
            /// Creates all three parts, so an object initializer that only replaces Panel still
            /// gets a fresh Entry and ErrorMsg.
            /// </summary>
            public EntryPage()
            {
                Panel = new StackLayout();
                Entry = new Entry();
                ErrorMsg = new Label();
            }

            public StackLayout Panel { get; set; }
            public Entry Entry { get; set; }
            public Label ErrorMsg { get; set; }
        }

        #endregion | Classes

        #region | Construtor

        public TabMaisViewModel()
        {
            Versao = $"Versão: {VersionTracking.CurrentVersion}";
            // Must run before Validade.ErrorMsg is set below, because this call is what creates
            // Validade.
            ResetaPropertsCompartilhar();

            QrCodeCommand = new Command(async () => await QrCode());

            // True only when discounts are enabled and both the percentage and the validity days
            // are above zero; with no user every lifted comparison is false, so the result is
            // false.
            PodeDarDesconto = Global.UsuarioGlobal?.LiberaDescontos == true && Global.UsuarioGlobal?.LiberaPrDesconto > 0 && Global.UsuarioGlobal?.LiberaValidadeDias > 0;

            PrDesconto = Global.UsuarioGlobal?.LiberaPrDesconto;
            // The label doubles as an expiry notice: with LiberaValidadeDias of 30 it shows today
            // plus 30 days as dd/MM/yy, and with no user or no day count it says the discount has
            // no expiry.
            Validade.ErrorMsg.Text = Global.UsuarioGlobal == null || !Global.UsuarioGlobal.LiberaValidadeDias.HasValue ?
                                     "Desconto sem validade" :
                                     $"Desconto válido até: {DateTime.Today.AddDays(Global.UsuarioGlobal?.LiberaValidadeDias ?? 0):dd/MM/yy}";
            UsaEcommerce = Global.UsuarioGlobal?.UsaECOM == true;
        }
        #endregion

        #region | Propriedades públicas
        public string Versao
        {
            get { return _versao; }
            set
            {
                _versao = value;
                Notify("Versao");
            }
        }

        public Cliente Cliente
        {
            get { return cliente; }
            set
            {
                cliente = value;
                Notify("Cliente");
            }
        }

        public bool PodeDarDesconto
        {
            get { return podeDarDesconto; }
            set
            {
                podeDarDesconto = value;
                Notify("PodeDarDesconto");
            }
        }

        public string NomeClienteDestino
        {
            get { return _nomeClienteDestino; }
            set
            {
                _nomeClienteDestino = value;
                Notify("NomeClienteDestino");
            }
        }

        public EntryPage CPFDestino
        {
            get { return _cpfDestino; }
            set
            {
                _cpfDestino = value;
                Notify("CPFDestino");
            }
        }

        public EntryPage Validade
        {
            get { return _validade; }
            set
            {
                _validade = value;
                Notify("Validade");
            }
        }

        public string TextoBotao
        {
            get { return _textoBotao; }
            set
            {
                _textoBotao = value;
                Notify("TextoBotao");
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

        public bool CompartilharIsExpanded
        {
            get { return _compartilharIsExpanded; }
            set
            {
                _compartilharIsExpanded = value;
                Notify("CompartilharIsExpanded");
            }
        }

        public decimal? PrDesconto
        {
            // Null, zero and negative stored values all read as 0, e.g. null gives 0, -5 gives 0
            // and 10 gives 10, because a lifted comparison with null is false.
            get => prDesconto > 0 ? prDesconto : 0;
            set
            {
                prDesconto = value;
                Notify("PrDesconto");
            }
        }

        public bool UsaEcommerce
        {
            get { return _usaEcommerce; }
            set
            {
                _usaEcommerce = value;
                Notify("UsaEcommerce");
            }
        }

        #endregion | Propriedades públicas

        #region | Métodos públicos

        /// <summary>
        /// Loads the signed-in customer and copies its CPF into Global.UsuarioGlobal, which
        /// ValidaCPFDestino later compares against; errors reach the caller.
        /// </summary>
        public async Task BuscaDadosCliente()
        {
            try
            {
                if (IsBusy)
                    return;
                IsBusy = true;

                Cliente = await Api.Cliente.ClienteGetAsync();

                Global.UsuarioGlobal.Cpf = Cliente.Cpf;

                return;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion | Métodos públicos

        #region | Métodos privados

        private void ResetaPropertsCompartilhar()
        {
            // Builds new EntryPage objects, which clears typed text and error labels and, through
            // the setters' notifications, lets the view rebind to the new instances; only the CPF
            // panel starts visible.
            CPFDestino = new EntryPage { Panel = new StackLayout { IsVisible = true } };
            Validade = new EntryPage { Panel = new StackLayout { IsVisible = false } };
            TextoBotao = "IR";
            CompartilharIsExpanded = false;
        }
        #endregion | Métodos privados

        #region | Commands
        /// <summary>
        /// The getter builds a new Command on each read. A press in the CPF step validates and
        /// looks up the recipient; a press in the validity step sends the discount.
        /// </summary>
        public ICommand NextCommand => new Command(async () =>
        {
            try
            {
                if (CPFDestino.Panel.IsVisible)
                {
                    // Validation runs before the busy check, so an invalid CPF gets its message
                    // even while a request is running.
                    if (!ValidaCPFDestino())
                        return;
                    if (IsBusy)
                        return;
                    IsBusy = true;

                    try
                    {
                        // The same digit-only form of the entry is produced in ValidaCPFDestino
                        // and DarDesconto, so the check, the lookup and the send all see one
                        // value.
                        var cpfDestino = Util.Rotinas.RetiraCaracteresNaoNumericos(CPFDestino?.Entry?.Text);

                        var cliDestino = await Api.Cliente.ClientePorCPFGetAsync(Global.CdEmpresa, cpfDestino);

                        // A null result falls back from the full name to the short name and then
                        // to a fixed text.
                        NomeClienteDestino = cliDestino?.NomeCompleto ?? cliDestino?.Nome ?? "Sem Nome Cadastrado";
                    }
                    catch (Exception)
                    {
                        // Any lookup failure is reported as customer not found and leaves the form
                        // on the CPF step; the finally still clears IsBusy.
                        CPFDestino.ErrorMsg.Text = "Cliente não encontrado.";
                        CPFDestino.ErrorMsg.IsVisible = true;
                        return;
                    }
                    finally
                    {
                        IsBusy = false;
                    }

                    // Reached only after a successful lookup: the panels swap and the button label
                    // changes to ENVIAR, so the next press takes the else branch.
                    CPFDestino.Panel.IsVisible = false;
                    Validade.Panel.IsVisible = !CPFDestino.Panel.IsVisible;
                    TextoBotao = "ENVIAR";
                }
                else if (Validade.Panel.IsVisible)
                {
                    await DarDesconto();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        });
        #endregion | Commands

        #region | Validação

        /// <summary>
        /// Clears the previous error first, then rejects an invalid CPF and the user's own CPF,
        /// showing the reason in the CPF panel's label.
        /// </summary>
        private bool ValidaCPFDestino()
        {
            CPFDestino.ErrorMsg.IsVisible = false;

            var cpf = Util.Rotinas.RetiraCaracteresNaoNumericos(CPFDestino?.Entry?.Text);

            if (!Util.Rotinas.CpfValido(cpf))
            {
                CPFDestino.ErrorMsg.Text = "CPF inválido!";
                CPFDestino.ErrorMsg.IsVisible = true;
                return false;
            }

            if (cpf == Global.UsuarioGlobal.Cpf)
            {
                CPFDestino.ErrorMsg.Text = "Você não pode dar desconto para si mesmo!";
                CPFDestino.ErrorMsg.IsVisible = true;
                return false;
            }
            return true;
        }
        #endregion | Validação

        #region | Dados

        /// <summary>
        /// Sends the discount to the recipient's CPF; on success the form resets to the CPF step,
        /// while on failure the message includes the exception text and the form stays on the
        /// validity step so the send can be tried again.
        /// </summary>
        private async Task DarDesconto()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                var cpf = Util.Rotinas.RetiraCaracteresNaoNumericos(CPFDestino?.Entry?.Text);

                await Api.Descontos.CompartilhaDescontoGetAsync(cpf);

                await Global.MessageService.ShowMessageAsync($"Desconto enviado com sucesso.", "Desconto");

                ResetaPropertsCompartilhar();
            }
            catch (Exception ex)
            {
                await Global.MessageService.ShowMessageAsync("Não foi possível compartilhar.\n" + ex.Message, "Erro");
            }
            finally
            {
                IsBusy = false;
            }
        }

        #endregion | Dados

        private async Task QrCode()
        {
            // Asks the platform scanner registered with DependencyService for a code; the result
            // is not validated here, only when NextCommand runs.
            string res = await DependencyService.Get<IQrCode>().ScanAsync("Faça leitura do QR CODE do destinatário",
                                                                           "Para apresentar o QR CODE, selecione\n" +
                                                                           "Mais > MEU QR\n" +
                                                                           "no aplicativo do destinatário");

            // Interpolation turns a null scan result into an empty string.
            CPFDestino.Entry.Text = $"{res}";
        }
    }
}
