/*
 * Pages the user's statement entries into an observable list for an incrementally loading list
 * view. LoadCommand restarts from page 1 and replaces Lista, and
 * RemainingItemsThresholdReachedCommand appends the next page of 30 until the API returns nothing.
 * Both share IsBusy, PaginaAtual and RemainingItemsThreshold, so only one fetch runs at a time,
 * and a reload re-enables paging that an empty page turned off.
 */
using Model;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;


namespace eCommerce.ViewModel
{
    public class MeuExtratoViewModel : ViewModelBase
    {
        ObservableCollection<Extrato> lista;
        bool _isBusy = false;
        int _remainingItemsThreshold;
        string _emptyView;

        public ICommand RemainingItemsThresholdReachedCommand { get; set; }
        public ICommand LoadCommand { get; set; }

        public ObservableCollection<Extrato> Lista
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

        /// <summary>
        /// One-based number of the last page requested; TresholdReached advances it before
        /// fetching.
        /// </summary>
        private int PaginaAtual { get; set; } = 1;
        private int QtdePorPagina { get; set; } = 30;

        public MeuExtratoViewModel()
        {
            Lista = new ObservableCollection<Extrato>();

            RemainingItemsThresholdReachedCommand = new Xamarin.Forms.Command(async () => await TresholdReached());
            LoadCommand = new Xamarin.Forms.Command(async () => await ExecuteLoadCommand());
        }

        async System.Threading.Tasks.Task ExecuteLoadCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // Sets the threshold back to 1 in case an earlier empty page set it to -1, which
                // stops the list from asking for more.
                RemainingItemsThreshold = 1;
                PaginaAtual = 1;
                // Empties the visible rows right away; the fetched page then replaces the whole
                // collection, which raises the Lista notification.
                Lista.Clear();

                var item = await Api.Extrato.ListaExtratoGetAsync(PaginaAtual, QtdePorPagina);

                Lista = new ObservableCollection<Extrato>(item);

                if (Lista.Count == 0)
                    EmptyView = "Nenhuma movimentação encontrada!";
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
                // Example: after a reload the page is 1, so the first trigger requests page 2 with
                // 30 items per page.
                PaginaAtual++;

                IsBusy = true;

                var newItems = await Api.Extrato.ListaExtratoGetAsync(PaginaAtual, QtdePorPagina);

                if (newItems.Count() == 0)
                {
                    // -1 stops the threshold event, so no more pages are requested until the next
                    // reload.
                    RemainingItemsThreshold = -1;
                    return;
                }

                foreach (Extrato item in newItems)
                {
                    Lista.Add(item);
                }
            }
            catch (Exception ex)
            {
                // Rolls the page back so the next trigger asks for the same page again; if page 3
                // fails, the counter returns to 2 and the retry requests 3.
                PaginaAtual--;
                await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
            }
            finally
            {
                IsBusy = false;
            }
        }

    }
}
