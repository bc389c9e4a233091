/*
 * Shows one transaction to the customer and lets them confirm or reject it. Both commands send the
 * choice to the API with the transaction's code and, on success, show a message and go back to the
 * main tab page; on failure the error is shown and the page stays open.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Model;
using Xamarin.Forms;

namespace eCommerce.ViewModel
{
    public class TransacaoDetalheViewModel : ViewModelBase
    {
        #region | Properties

        bool _isBusy;

        string nomeUsuario;
        string nomeEmpresa;
        Transacao transacao;
        #endregion Properties

        #region | Commands
        public ICommand ConfirmarCommand { get; set; }
        public ICommand RejeitarCommand { get; set; }
        #endregion | Commands

        #region | Construtor

        public TransacaoDetalheViewModel(Transacao _transacao)
        {
            Transacao = _transacao;
            // Reads the company name from Global.UsuarioGlobal, so a user must be signed in before
            // this view model is built.
            NomeEmpresa = Global.UsuarioGlobal.NmEmpresa;

            // The lambdas read the Transacao property when run, so a later assignment to it
            // changes which transaction is confirmed or rejected.
            ConfirmarCommand = new Command(async () => await ConfirmaTransacao(Transacao));
            RejeitarCommand = new Command(async () => await RejeitaTransacao(Transacao));
        }
        #endregion | Construtor

        #region | Propriedades públicas
        public string NomeUsuario
        {
            get { return nomeUsuario; }
            set
            {
                nomeUsuario = value;
                Notify("NomeUsuario");
            }
        }

        public string NomeEmpresa
        {
            get { return nomeEmpresa; }
            set
            {
                nomeEmpresa = value;
                Notify("NomeEmpresa");
            }
        }

        public Transacao Transacao
        {
            get { return transacao; }
            set
            {
                transacao = value;
                Notify("Transacao");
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

        #endregion | Properties

        #region | Métodos privados
        /// <summary>
        /// Sends false with the transaction's code; navigation starts only after the message call
        /// completes.
        /// </summary>
        private async Task RejeitaTransacao(Transacao transacao)
        {
            try
            {
                await Api.Cliente.ValidaTransacaoPutAsync(transacao.cdTransacao, false);

                await Global.MessageService.ShowMessageAsync("Transação rejeitada com sucesso!", "Transação");
                await Global.NavigationService.NavigateToTabMainPage(false);

            }
            catch (Exception ex)
            {
                await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
            }
        }

        /// <summary>
        /// Same steps as RejeitaTransacao but sends true; any failure in the call, the message or
        /// the navigation is caught and shown.
        /// </summary>
        private async Task ConfirmaTransacao(Transacao transacao)
        {
            try
            {
                await Api.Cliente.ValidaTransacaoPutAsync(transacao.cdTransacao, true);

                await Global.MessageService.ShowMessageAsync("Transação confirmada com sucesso!", "Transação");
                await Global.NavigationService.NavigateToTabMainPage(false);

            }
            catch (Exception ex)
            {
                await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
            }
        }

        #endregion | Métodos privados
    }
}
