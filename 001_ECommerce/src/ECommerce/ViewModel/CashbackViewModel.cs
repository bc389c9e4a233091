/*
 * Lists cashback usage records page by page and shows the current balance. LoadCommand resets to
 * page 1, replaces the list and takes the balance from the first record.
 * RemainingItemsThresholdReachedCommand appends the next page as the view nears the end of the
 * list. Both share IsBusy so a reload and a page fetch never overlap, and RemainingItemsThreshold
 * is set to -1 once a page comes back empty, which stops further requests.
 */
using Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;


namespace eCommerce.ViewModel
{
    public class CashbackViewModel : ViewModelBase
    {
        #region Campos
        ObservableCollection<Cashback> lista;
        private bool _isBusy;
        private int _remainingItemsThreshold;
        private decimal _saldoCashback;
        #endregion
        #region Comandos
        public ICommand RemainingItemsThresholdReachedCommand { get; set; }
        public ICommand LoadCommand { get; set; }
        public ICommand CashbackInfoCommand { get; set; }

        #endregion
        #region Propriedades
        public ObservableCollection<Cashback> Lista
        {
            get { return lista; }
            set
            {
                lista = value;
                Notify(nameof(Lista));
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
        /// <summary>
        /// Page counter and page size passed to every API request. PaginaAtual advances only in
        /// TresholdReached and is reset in ExecuteLoadCommand.
        /// </summary>
        private int PaginaAtual { get; set; } = 1;
        private int QtdePorPagina { get; set; } = 10;
        public int RemainingItemsThreshold
        {
            get => _remainingItemsThreshold;
            set
            {
                _remainingItemsThreshold = value;
                Notify(nameof(RemainingItemsThreshold));
            }
        }
        public decimal SaldoCashback
        {
            get => _saldoCashback;
            set
            {
                _saldoCashback = value;
                Notify(nameof(SaldoCashback));
            }
        }

        #endregion
        public CashbackViewModel()
        {
            Lista = new ObservableCollection<Cashback>();
            RemainingItemsThresholdReachedCommand = new Command(async () => await TresholdReached());
            LoadCommand = new Command(async () => await ExecuteLoadCommand());
            CashbackInfoCommand = new Command(async () => await Global.MessageService.ShowMessageAsync("Informações do cashback aqui.", "Cashback"));
        }
        async Task ExecuteLoadCommand()
        {
            if (IsBusy)
                return;
            IsBusy = true;

            try
            {
                // A threshold of 1 turns incremental loading back on after an earlier empty page
                // set it to -1.
                RemainingItemsThreshold = 1;
                PaginaAtual = 1;
                Lista.Clear();

                List<Cashback> listacashback = await Api.Descontos.ListaCashbackUtilizacaoGetAsync(PaginaAtual, QtdePorPagina);
                // The list is replaced by a new collection, so the view picks up the change
                // through the Lista notification rather than through collection events.
                Lista = new ObservableCollection<Cashback>(listacashback);
                if (Lista.Count > 0)
                {
                    // The balance comes from the first record's SaldoCashBackFinal, and a null
                    // value gives 0. An empty first page leaves the previous balance in place.
                    SaldoCashback = Lista[0].SaldoCashBackFinal.GetValueOrDefault();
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
        public async Task TresholdReached()
        {
            if (IsBusy)
                return;

            try
            {
                // The page number advances before the request; on failure it is stepped back, so
                // the next threshold event retries the same page.
                PaginaAtual++;
                IsBusy = true;

                List<Cashback> listacashback = await Api.Descontos.ListaCashbackUtilizacaoGetAsync(PaginaAtual, QtdePorPagina);
                // An empty page marks the end of the data, and -1 stops the view from raising the
                // threshold event again until a reload.
                if (listacashback.Count() == 0)
                    RemainingItemsThreshold = -1;
                else
                {
                    foreach (Cashback item in listacashback)
                    {
                        Lista.Add(item);
                    }
                }
            }

            catch (Exception ex)
            {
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
