/*
 * Lists gifts that can be redeemed with points, either all gifts of one group at once or every
 * gift in pages of 10 loaded as the user scrolls. ExecuteLoadCommand refreshes the point balance
 * and the first list, TresholdReached appends the following pages, and TrocarBrinde redeems a gift
 * after a balance check and a confirmation. All three share IsBusy, so only one request runs at a
 * time, and a PaginaAtual of 0 marks the group mode where paging is off.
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
    public class TrocarBrindesViewModel : ViewModelBase
    {
        #region | Fields

        ObservableCollection<BrindeEmpresa> lista;

        bool _isBusy;
        int _remainingItemsThreshold;
        private readonly int _cdGrupo;
        #endregion | Fields

        #region | Comandos
        public ICommand RemainingItemsThresholdReachedCommand { get; set; }
        public ICommand LoadCommand { get; set; }
        public ICommand TrocarBrindeCommand { get; set; }

        #endregion | Comandos

        #region | Propriedades
        private int QtdePorPagina { get; set; } = 10;
        private int PaginaAtual { get; set; }

        public ObservableCollection<BrindeEmpresa> Lista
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
            set { _isBusy = value; Notify("IsBusy"); }
        }

        public int RemainingItemsThreshold
        {
            get { return _remainingItemsThreshold; }
            set
            {
                _remainingItemsThreshold = value;
                Notify("RemainingItemsThreshold");
            }
        }

        #endregion | Propriedades

        #region | Construtor

        /// <summary>
        /// A cdGrupo above zero selects group mode; zero or less selects paged mode.
        /// </summary>
        public TrocarBrindesViewModel(int cdGrupo)
        {
            _cdGrupo = cdGrupo;

            Lista = new ObservableCollection<BrindeEmpresa>();
            RemainingItemsThresholdReachedCommand = new Command(async () => await TresholdReached());
            LoadCommand = new Command(async () => await ExecuteLoadCommand());
            TrocarBrindeCommand = new Command<BrindeEmpresa>(async (BrindeEmpresa brinde) => await TrocarBrinde(brinde));

        }

        #endregion | Construtor

        #region | Comandos
        private async Task ExecuteLoadCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                QtSaldo = await Api.Usuario.UsuarioSaldoGetAsync();

                if (_cdGrupo > 0)
                {
                    // In Xamarin.Forms a RemainingItemsThreshold of -1 disables the
                    // RemainingItemsThresholdReached event, and page 0 makes TresholdReached
                    // return at once, so the group list is never extended.
                    RemainingItemsThreshold = -1;
                    PaginaAtual = 0;
                    var listaFull = await Api.Brindes.ListaBrindesPorGrupoGetAsync(Global.CdEmpresa, _cdGrupo);
                    Lista = new ObservableCollection<BrindeEmpresa>(listaFull);
                }
                else
                {
                    // A threshold of 1 raises the event when one unseen item is left, and page 1
                    // is requested with QtdePorPagina items.
                    RemainingItemsThreshold = 1;
                    PaginaAtual = 1;
                    Lista.Clear();
                    var lista = await Api.Brindes.ListaBrindes_v2_GetAsync(Global.CdEmpresa, this.PaginaAtual, this.QtdePorPagina);
                    Lista = new ObservableCollection<BrindeEmpresa>(lista);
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
                // Group mode loaded everything, so there is no next page.
                if (this.PaginaAtual == 0)
                    return;

                // The page is advanced before the request; e.g. after page 1, page 2 is asked for
                // with 10 items.
                this.PaginaAtual++;
                IsBusy = true;

                var lista = await Api.Brindes.ListaBrindes_v2_GetAsync(Global.CdEmpresa, this.PaginaAtual, this.QtdePorPagina);

                if (lista.Count() == 0)
                {
                    // An empty page means the end of the list, so the threshold is switched off
                    // and no further requests are made.
                    RemainingItemsThreshold = -1;
                    return;
                }

                foreach (var item in lista)
                {
                    this.Lista.Add(item);
                }

            }
            catch (Exception ex)
            {
                // Steps the page back so the next threshold event asks for the same page again.
                this.PaginaAtual--;
                await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task TrocarBrinde(BrindeEmpresa brinde)
        {
            if (IsBusy)
                return;

            try
            {
                // With a balance of 50 and a gift of 80 points the redemption stops here; a null
                // balance skips this check.
                if (QtSaldo < brinde.QtPontos && QtSaldo != null)
                {
                    await Global.MessageService.ShowMessageAsync($"Saldo de {TxtPontos.ToLower()} insuficiente.", "Brinde");
                    return;
                }

                var result = await Global.MessageService.ShowMessageYesNoAsync("Confirma troca do brinde selecionado?", "Troca");

                if (!result)
                    return;

                // IsBusy is set only after the user confirms, so a declined or insufficient
                // attempt changes no state.
                IsBusy = true;
                // The returned value replaces QtSaldo and is what the next balance check compares
                // against.
                QtSaldo = await Api.Brindes.ResgataBrindesGetAsync(brinde.Codigo);

                await Global.MessageService.ShowMessageAsync($"{brinde.Descricao} solicitado com sucesso!\n\nVá até uma de nossas lojas e retire seu brinde em um de nossos caixas!", "Brinde");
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

        #endregion | Comandos
    }
}
