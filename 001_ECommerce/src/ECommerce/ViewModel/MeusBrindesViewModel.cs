/*
 * Lists the customer's gifts page by page and lets the user cancel one. A reload restarts at page
 * 1 with 10 per page, each threshold hit appends the next page, and an empty page sets the
 * threshold to -1. Cancellation shares IsBusy with paging and checks the gift's status locally
 * before asking for confirmation. After the API call it rebuilds Lista so the view shows the new
 * return date.
 */
using Model;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using static eCommerce.Enumeradores;

namespace eCommerce.ViewModel
{
    public class MeusBrindesViewModel : ViewModelBase
    {
        ObservableCollection<BrindeCliente> lista;
        bool _isBusy = false;
        int _remainingItemsThreshold;
        string _emptyView;

        public ICommand RemainingItemsThresholdReachedCommand { get; set; }
        public ICommand LoadCommand { get; set; }
        public ICommand CancelarBrindeCommand { get; set; }

        public ObservableCollection<BrindeCliente> Lista
        {
            get => lista;
            set
            {
                lista = value;
                Notify("Lista");
            }
        }
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                Notify("IsBusy");
            }
        }
        public int RemainingItemsThreshold
        {
            get
            {
                return _remainingItemsThreshold;
            }
            set
            {
                _remainingItemsThreshold = value;
                Notify("RemainingItemsThreshold");
            }
        }
        public string EmptyView
        {
            get
            {
                return _emptyView;
            }

            set
            {
                _emptyView = value;
                Notify("EmptyView");
            }
        }

        private int PaginaAtual { get; set; } = 1;
        private int QtdePorPagina { get; set; } = 10;

        public MeusBrindesViewModel()
        {
            Lista = new ObservableCollection<BrindeCliente>();

            RemainingItemsThresholdReachedCommand = new Xamarin.Forms.Command(async () => await TresholdReached());
            LoadCommand = new Xamarin.Forms.Command(async () => await ExecuteLoadCommand());
            CancelarBrindeCommand = new Xamarin.Forms.Command<BrindeCliente>(async (brinde) => await CancelarBrinde(brinde));
        }

        async System.Threading.Tasks.Task ExecuteLoadCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // Turns paging back on after an earlier empty page set the threshold to -1.
                RemainingItemsThreshold = 1;
                PaginaAtual = 1;
                Lista.Clear();

                var item = await Api.Brindes.ListaBrindesClienteGetAsync(PaginaAtual, QtdePorPagina);

                Lista = new ObservableCollection<BrindeCliente>(item);

                if (Lista.Count == 0)
                    EmptyView = "Nenhum brinde encontrado!";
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

        public async System.Threading.Tasks.Task TresholdReached()
        {
            if (IsBusy)
                return;

            try
            {
                // Advanced before the request; page 1 came from the reload, so the first trigger
                // asks for page 2.
                PaginaAtual++;

                IsBusy = true;

                var newItems = await Api.Brindes.ListaBrindesClienteGetAsync(PaginaAtual, QtdePorPagina);

                if (newItems.Count() == 0)
                {
                    // No more gifts: -1 stops further threshold events until the next reload.
                    RemainingItemsThreshold = -1;
                    return;
                }

                foreach (BrindeCliente item in newItems)
                {
                    Lista.Add(item);
                }
            }
            catch (Exception ex)
            {
                // Undoes the advance so a failed page is requested again on the next trigger.
                PaginaAtual--;
                await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async System.Threading.Tasks.Task CancelarBrinde(BrindeCliente brinde)
        {
            // Returns quietly while a load or another cancellation runs; the flag is raised only
            // after the user confirms, so the dialogs below run without it.
            if (IsBusy) return;

            try
            {
                // CdStatus is an int, so the enum values are converted before comparing; a gift
                // already picked up or already cancelled gets a notice and no request.
                if (brinde.CdStatus == Convert.ToInt32(StatusBrinde.JaComVoce))
                {
                    await Global.MessageService.ShowMessageAsync("O brinde selecionado já foi retirado.", "Aviso");
                    return;
                }

                if (brinde.CdStatus == Convert.ToInt32(StatusBrinde.Cancelado))
                {
                    await Global.MessageService.ShowMessageAsync("O brinde selecionado já foi cancelado.", "Aviso");
                    return;
                }

                var result = await Global.MessageService.ShowMessageYesNoAsync("Deseja cancelar do brinde selecionado?", "Cancelamento");
                if (result)
                {
                    IsBusy = true;

                    // The request is keyed by the gift's Numero, and its result is kept in
                    // QtSaldo.
                    QtSaldo = await Api.Brindes.RetornaBrindesGetAsync(brinde.Numero);

                    // The matching row gets the current time as its return date; rows are matched
                    // by Numero, so the passed instance need not be the one held in Lista.
                    Lista.FirstOrDefault(b => b.Numero == brinde.Numero).DataRetorno = DateTime.Now;

                    // Copying the rows into a new collection raises the Lista notification, so the
                    // view re-binds and shows the changed row.
                    Lista = new ObservableCollection<BrindeCliente>(Lista.ToList());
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
