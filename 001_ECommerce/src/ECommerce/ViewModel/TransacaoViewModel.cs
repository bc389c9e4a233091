/*
 * Lists the customer's transactions, newest first, and opens the detail page for a chosen one only
 * while it is still pending. BuscaTransacao replaces the whole list on each load and uses IsBusy
 * to skip overlapping loads.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Model;
using Xamarin.Forms;

namespace eCommerce.ViewModel
{
    public class TransacaoViewModel : ViewModelBase
    {
        #region | Fields

        ObservableCollection<Transacao> lista;
        bool _isBusy;

        #endregion | Fields

        #region | Comandos
        public ICommand LoadCommand { get; set; }
        public ICommand TransacaoDetalheCommand { get; set; }
        #endregion | Comandos

        #region | Construtor

        public TransacaoViewModel()
        {
            TransacaoDetalheCommand = new Command<Transacao>(async (Transacao transacao) => await TransacaoDetalhe(transacao));
        }
        #endregion | Construtor

        #region | Propriedades públicas

        public ObservableCollection<Transacao> Lista
        {
            get { return lista; }
            set
            {
                lista = value;
                Notify("Lista");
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
        #endregion | Propriedades públicas

        #region | Métodos públicos
        public async Task BuscaTransacao()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                var lst = await Api.Cliente.ListaTransacaoGetAsync();
                // Sorts by dtCriacao descending and assigns a new collection, so the binding
                // receives one Lista notification rather than one per item.
                Lista = new ObservableCollection<Transacao>(lst.OrderByDescending(u => u.dtCriacao));
            }
            catch (Exception ex)
            {
                // On failure the previous list is kept and the error is shown.
                await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion | Métodos públicos

        #region | Commands
        private async Task TransacaoDetalhe(Transacao transacao)
        {
            // Only transactions with neither a confirmation nor a rejection date open the detail
            // page; tapping a settled one does nothing.
            if (transacao.dtConfirmacao == null && transacao.dtRejeicao == null)
                await Global.NavigationService.NavigateToTransacaoDetalhe(transacao);
        }
        #endregion | Commands
    }
}
