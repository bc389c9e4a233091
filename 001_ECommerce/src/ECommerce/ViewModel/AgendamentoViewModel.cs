/*
 * Runs a checkout screen where a cart gets a delivery slot, a payment option, an optional coupon
 * and an optional cashback discount before the order is confirmed. LoadCommand fetches the benefit
 * balance, delivery windows and payment options from the Ecommerce API, sets visibility flags and
 * splits payments into online and on-delivery subsets. SelecionarPagamentoCommand may fetch
 * installment options for the current ValorTotal. Coupon changes replace Carrinho, and coupon and
 * discount changes both recompute ValorTotal and reset the payment choice through
 * UtilizaDescontoValor. FinalizarCompra validates the choices, copies them into Carrinho, builds a
 * summary dictionary and opens the finalization page, after which further loads are skipped.
 */
namespace eCommerce.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;
    using Api;
    using Model;
    using Xamarin.Forms;
    using System.Threading.Tasks;

    public class AgendamentoViewModel : ViewModelBase
    {
        public ICommand LoadCommand { get; set; }
        public ICommand FinalizarCompraCommand { get; set; }
        public ICommand SelecionarPagamentoCommand { get; set; }
        public ICommand TratarCupomCommand { get; set; }

        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                Notify("IsBusy");
            }
        }

        private bool _aceitaTroca;
        public bool AceitaTroca
        {
            get { return _aceitaTroca; }
            set
            {
                _aceitaTroca = value;
                Notify("AceitaTroca");
            }
        }

        private string _observacao;
        public string Observacao
        {
            get { return _observacao; }
            set
            {
                _observacao = value;
                Notify("Observacao");
            }
        }

        private ObservableCollection<EcomJanelaDeEntrega> _listaAgendamento;
        public ObservableCollection<EcomJanelaDeEntrega> ListaAgendamento
        {
            get { return _listaAgendamento; }
            set
            {
                _listaAgendamento = value;
                Notify("ListaAgendamento");
            }
        }

        private bool _possuiAgenda;
        public bool PossuiAgenda
        {
            get { return _possuiAgenda; }
            set
            {
                _possuiAgenda = value;
                Notify("PossuiAgenda");
            }
        }

        private bool _EntregaExpressa;
        public bool EntregaExpressa
        {
            get { return _EntregaExpressa; }
            set
            {
                _EntregaExpressa = value;
                Notify("EntregaExpressa");
            }
        }

        private bool _ExibeParcelamento;
        public bool ExibeParcelamento
        {
            get { return _ExibeParcelamento; }
            set
            {
                _ExibeParcelamento = value;
                Notify("ExibeParcelamento");
            }
        }

        private EcomEntrega _entregaAtual;
        public EcomEntrega EntregaAtual
        {
            get { return _entregaAtual; }
            set
            {
                _entregaAtual = value;
                Notify("EntregaAtual");
            }
        }

        /// <summary>
        /// Unfiltered payment options from the last load; FiltrarListaDePagamentos derives
        /// ListaPagamentosFiltrada from it, so it must be loaded before filtering.
        /// </summary>
        IEnumerable<EcomPgto> ListaPagamentosOriginal;
        private ObservableCollection<EcomPgto> _listaPagamentosFiltrada;
        public ObservableCollection<EcomPgto> ListaPagamentosFiltrada
        {
            get { return _listaPagamentosFiltrada; }
            set
            {
                _listaPagamentosFiltrada = value;
                Notify("ListaPagamentosFiltrada");
            }
        }

        private decimal? _vlTroco;
        public decimal? VlTroco
        {
            get { return _vlTroco; }
            set
            {
                _vlTroco = value;
                Notify("VlTroco");
            }
        }

        private bool _pedeTroco;
        public bool PedeTroco
        {
            get { return _pedeTroco; }
            set
            {
                _pedeTroco = value;
                Notify("PedeTroco");
            }
        }

        private bool _pedeCodigoDeSeguranca;
        public bool PedeCodigoDeSeguranca
        {
            get { return _pedeCodigoDeSeguranca; }
            set
            {
                _pedeCodigoDeSeguranca = value;
                Notify("PedeCodigoDeSeguranca");
            }
        }

        private EcomPgto _pagamentoAtual;
        /// <summary>
        /// Besides notifying, a non-null value sets the security-code, change and Pix-highlight
        /// flags; assigning null leaves those flags as they were.
        /// </summary>
        public EcomPgto PagamentoAtual
        {
            get { return _pagamentoAtual; }
            set
            {
                _pagamentoAtual = value;
                Notify("PagamentoAtual");

                if (_pagamentoAtual != null)
                {
                    // Code 70 is the value the load step uses to pick PagamentoPix, so the
                    // security code is asked only for online options other than that one.
                    PedeCodigoDeSeguranca = _pagamentoAtual.Online && !(_pagamentoAtual.CdFormaPagamento == 70);

                    PedeTroco = _pagamentoAtual.PedeTroco;

                    if (_pagamentoAtual.CdFormaPagamento == 70)
                    {
                        CorPixSelecionado = Color.LightGray;
                    }
                    else
                    {
                        // Any code other than 70 resets the highlight to a default-constructed
                        // Color.
                        CorPixSelecionado = new Color();
                    }
                }
            }
        }

        private EcomPgto _pagamentoPix;
        public EcomPgto PagamentoPix
        {
            get { return _pagamentoPix; }
            set
            {
                _pagamentoPix = value;
                Notify("PagamentoPix");
            }
        }

        private Model.PagamentoParcela _parcelaAtual;
        public Model.PagamentoParcela ParcelaAtual
        {
            get { return _parcelaAtual; }
            set
            {
                _parcelaAtual = value;
                Notify("ParcelaAtual");
            }
        }

        private bool _pagamentoOnLine;
        public bool PagamentoOnLine
        {
            get { return _pagamentoOnLine; }
            set
            {
                _pagamentoOnLine = value;
                Notify("PagamentoOnLine");
                // CheckPagamentosVisible is computed from this flag and PagamentoNaEntrega, so
                // both setters raise its notification too.
                Notify("CheckPagamentosVisible");
            }
        }
        private bool _pagamentoTemPix;
        public bool PagamentoTemPix
        {
            get { return _pagamentoTemPix; }
            set
            {
                _pagamentoTemPix = value;
                Notify("PagamentoTemPix");
            }
        }

        private bool _pagamentoNaEntrega;
        public bool PagamentoNaEntrega
        {
            get { return _pagamentoNaEntrega; }
            set
            {
                _pagamentoNaEntrega = value;
                Notify("PagamentoNaEntrega");
                Notify("CheckPagamentosVisible");
            }
        }

        private string _txCupomBotao;
        public string TxCupomBotao
        {
            get { return _txCupomBotao; }
            set
            {
                _txCupomBotao = value;
                Notify("TxCupomBotao");
            }
        }

        private string _txCupomPlaceholder;
        public string TxCupomPlaceholder
        {
            get { return _txCupomPlaceholder; }
            set
            {
                _txCupomPlaceholder = value;
                Notify("TxCupomPlaceholder");
            }
        }

        private Color _colorCupomPlaceholder;
        public Color ColorCupomPlaceholder
        {
            get { return _colorCupomPlaceholder; }
            set
            {
                _colorCupomPlaceholder = value;
                Notify("ColorCupomPlaceholder");
            }
        }

        private bool _habilitaCupom;
        public bool HabilitaCupom
        {
            get { return _habilitaCupom; }
            set
            {
                _habilitaCupom = value;
                Notify("HabilitaCupom");
            }
        }

        private bool _mostraCupomResposta;
        public bool MostraCupomResposta
        {
            get { return _mostraCupomResposta; }
            set
            {
                _mostraCupomResposta = value;
                Notify("MostraCupomResposta");
            }
        }

        private string _cupomPromocaoResposta;
        public string CupomPromocaoResposta
        {
            get { return _cupomPromocaoResposta; }
            set
            {
                _cupomPromocaoResposta = value;
                Notify("CupomPromocaoResposta");
            }
        }

        /// <summary>
        /// Set by FinalizarCompra just before the finalization page opens; once true,
        /// ExecuteLoadCommand returns at once and the screen's selections are not reloaded.
        /// </summary>
        bool naoRecarregarPagina = false;

        private EcomPedido _carrinho;
        /// <summary>
        /// The setter reads Carrinho.CupomPromocao, so assigning null throws; the coupon button
        /// text, placeholder, color and enabled state are all derived from whether a coupon is
        /// present.
        /// </summary>
        public EcomPedido Carrinho
        {
            get { return _carrinho; }
            set
            {
                _carrinho = value;

                this.Notify("Carrinho");

                if (string.IsNullOrEmpty(Carrinho.CupomPromocao))
                {
                    // TratarCupom branches on this exact button text, so "APLICAR" and "REMOVER"
                    // act as the coupon state rather than only a label.
                    TxCupomBotao = "APLICAR";
                    TxCupomPlaceholder = "Digite seu cupom";
                    ColorCupomPlaceholder = Color.FromHex("#555555");
                    HabilitaCupom = true;
                }
                else
                {
                    TxCupomBotao = "REMOVER";
                    TxCupomPlaceholder = "Cupom aplicado";
                    ColorCupomPlaceholder = Color.Green;
                    HabilitaCupom = false;
                }
                // The server's coupon reply is copied out and shown only when it is non-empty.
                this.CupomPromocaoResposta = Carrinho.CupomPromocaoResposta;
                this.MostraCupomResposta = !string.IsNullOrEmpty(CupomPromocaoResposta);
            }
        }
        private Color _corPixSelecionado;

        public Color CorPixSelecionado
        {
            get { return _corPixSelecionado; }
            set
            {
                _corPixSelecionado = value;
                Notify("CorPixSelecionado");
            }
        }
        private ObservableCollection<PagamentoParcela> _listaPagamentoParcelas;

        public ObservableCollection<PagamentoParcela> ListaPagamentoParcelas
        {
            get { return _listaPagamentoParcelas; }
            set
            {
                _listaPagamentoParcelas = value;
                Notify("ListaPagamentoParcelas");
            }

        }

        private EcomBeneficioCliente _beneficioCliente;

        public EcomBeneficioCliente BeneficioCliente
        {
            get { return _beneficioCliente; }
            set
            {
                _beneficioCliente = value;
                Notify("BeneficioCliente");
            }
        }

        public EcomBeneficio BeneficioUtilizado { get; set; }

        /// <summary>
        /// True only when both online and on-delivery payment options exist.
        /// </summary>
        public bool CheckPagamentosVisible
        {
            get
            {
                return PagamentoNaEntrega && PagamentoOnLine;
            }
        }

        private bool _stackLayoutSaldoCashbackIsVisible;

        public bool StackLayoutSaldoCashbackIsVisible
        {
            get { return _stackLayoutSaldoCashbackIsVisible; }
            set
            {
                _stackLayoutSaldoCashbackIsVisible = value;
                Notify("StackLayoutSaldoCashbackIsVisible");
            }
        }

        private decimal _valorTotal;

        public decimal ValorTotal
        {
            get { return _valorTotal; }
            set
            {
                _valorTotal = value;
                Notify("ValorTotal");
            }
        }

        private bool _descontoValorIsChecked;

        public bool DescontoValorIsChecked
        {
            get { return _descontoValorIsChecked; }
            set
            {
                _descontoValorIsChecked = value;
                Notify("DescontoValorIsChecked");
            }
        }

        private bool _frameNaoNecessitaPagamentoIsVisible;

        public bool FrameNaoNecessitaPagamentoIsVisible
        {
            get { return _frameNaoNecessitaPagamentoIsVisible; }
            set
            {
                _frameNaoNecessitaPagamentoIsVisible = value;
                Notify("FrameNaoNecessitaPagamentoIsVisible");
            }
        }

        private bool _necessitaPagamentoIsVisible;

        public bool NecessitaPagamentoIsVisible
        {
            get { return _necessitaPagamentoIsVisible; }
            set
            {
                _necessitaPagamentoIsVisible = value;
                Notify("NecessitaPagamentoIsVisible");
            }
        }

        /// <summary>
        /// The cart must not be null: the Carrinho setter and the ValorTotal line both dereference
        /// it, and ValorTotal starts at the cart total with no discount applied.
        /// </summary>
        public AgendamentoViewModel(EcomPedido carrinho)
        {
            Carrinho = carrinho;
            ValorTotal = Carrinho.VlTotal;
            AceitaTroca = true;
            FrameNaoNecessitaPagamentoIsVisible = false;
            // Starts in the state where a payment has to be chosen; UtilizaDescontoValor later
            // flips these two flags together.
            NecessitaPagamentoIsVisible = !FrameNaoNecessitaPagamentoIsVisible;

            ListaAgendamento = new ObservableCollection<EcomJanelaDeEntrega>();
            ListaPagamentosOriginal = new List<EcomPgto>();
            ListaPagamentosFiltrada = new ObservableCollection<EcomPgto>();
            ListaPagamentoParcelas = new ObservableCollection<PagamentoParcela>();

            // Each command wraps an async method; the Command action does not return the task, so
            // exceptions surface inside the lambda.
            LoadCommand = new Command(async () => await ExecuteLoadCommand());
            FinalizarCompraCommand = new Command(async () => await FinalizarCompra());
            SelecionarPagamentoCommand = new Command(async () => await SelecionarPagamento());
            TratarCupomCommand = new Command(async () => await TratarCupom());

        }

        /// <summary>
        /// Resets ExibeParcelamento, then handles three cases: the online code -999 clears the
        /// selection and opens card registration, the online code 70 clears the installment list,
        /// and any other online code fetches installments; offline or null selections leave the
        /// list as it is.
        /// </summary>
        private async Task SelecionarPagamento()
        {

            ExibeParcelamento = false;

            if (PagamentoAtual?.Online ?? false)
            {
                if (PagamentoAtual?.CdFormaPagamento == -999)
                {
                    // Cleared before navigating so the code -999 entry does not stay selected when
                    // the screen is shown again.
                    PagamentoAtual = null;
                    await Global.NavigationService.NavigateToCadastroCartao();
                    return;
                }
            }

            if ((PagamentoAtual?.Online ?? false) && PagamentoAtual.CdFormaPagamento == 70)
            {
                ListaPagamentoParcelas = null;
            }
            else if (PagamentoAtual?.Online ?? false)
            {
                // Installments are requested for ValorTotal, so a cashback discount applied
                // earlier lowers the amount being split; a missing address sends branch 0.
                var lista = await Ecommerce.PagamentoParcelas(Global.EcomEndereco?.CdFilialEcom ?? 0, PagamentoAtual.CdFormaPagamento, ValorTotal);
                ListaPagamentoParcelas = new ObservableCollection<Model.PagamentoParcela>(lista);

                if (ListaPagamentoParcelas.Count > 0)
                {
                    // The first returned option becomes the default, so FinalizarCompra has a
                    // ParcelaAtual even when the picker is hidden.
                    ParcelaAtual = ListaPagamentoParcelas.FirstOrDefault();
                }

                // The picker is shown only when there is a real choice, that is, two or more
                // installment options.
                if (ListaPagamentoParcelas.Count() > 1)
                {
                    ExibeParcelamento = true;
                }
            }
        }

        /// <summary>
        /// Guarded by IsBusy so repeated taps do not send overlapping coupon requests; IsBusy is
        /// cleared after the try/catch on both the success and the handled-error path.
        /// </summary>
        private async Task TratarCupom()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                if (TxCupomBotao == "APLICAR")
                {
                    // The coupon code is read from Carrinho.CupomPromocao; if it is empty nothing
                    // is posted, but the discount recalculation below still runs.
                    if (!string.IsNullOrEmpty(Carrinho?.CupomPromocao))
                    {
                        // The API returns an updated cart; assigning it through the setter flips
                        // the button to "REMOVER" when the coupon is stored.
                        Carrinho = await Ecommerce.CupomPromocaoPostAsync(Global.CdEmpresa, Carrinho.CdPedido, Carrinho.CupomPromocao);
                    }
                }
                else if (TxCupomBotao == "REMOVER")
                {
                    Carrinho = await Ecommerce.CupomPromocaoDeleteAsync(Global.CdEmpresa, Carrinho.CdPedido);
                }

                // Recomputes ValorTotal from the new cart total while keeping the cashback choice,
                // because a coupon changes VlTotal.
                UtilizaDescontoValor(DescontoValorIsChecked);
            }
            catch (Exception e)
            {
                // Errors whose Source is "Lormetia_API" are shown inline in the coupon field and
                // the field is re-enabled; any other error goes to a dialog.
                if (e.Source == "Lormetia_API")
                {
                    TxCupomPlaceholder = string.IsNullOrEmpty(e.Message) ? "Cupom inválido" : e.Message;
                    ColorCupomPlaceholder = Color.Red;
                    HabilitaCupom = true;
                    MostraCupomResposta = false;
                }
                else
                {
                    await Global.MessageService.ShowMessageAsync(e.Message, "Erro");
                }
            }

            IsBusy = false;
        }

        /// <summary>
        /// Skipped after finalization or while another load is running; finally clears IsBusy even
        /// on the early return for an empty schedule.
        /// </summary>
        private async Task ExecuteLoadCommand()
        {
            if (naoRecarregarPagina)
            {
                return;
            }

            if (IsBusy)
            {
                return;

            }
            IsBusy = true;
            try
            {
                BeneficioCliente = await Ecommerce.BeneficiosClienteGetAsync(Global.EcomEndereco?.CdFilialEcom ?? 0);
                // The cashback section is shown only when the customer has a positive
                // DescontoValor; a null result hides it.
                if (BeneficioCliente != null && BeneficioCliente.DescontoValor > 0)
                {
                    StackLayoutSaldoCashbackIsVisible = true;
                }
                else
                {
                    StackLayoutSaldoCashbackIsVisible = false;
                }

                var listaAgendamento = await Ecommerce.ListaJanelasEntrega_v2_GetAsync(Global.EcomEndereco.CdFilialEcom, Global.EcomEndereco.CdEndereco);
                // Card and on-delivery options come from one call and the transfer options from
                // another; only the second list is searched for Pix.
                ListaPagamentosOriginal = await Ecommerce.ListaPagamentosGetAsync(Global.EcomEndereco.CdFilialEcom);

                var listaPagamentoOpcionaisPix = await Ecommerce.ListaPagamentosTransferenciasGetAsync(Global.EcomEndereco.CdFilialEcom);
                PagamentoPix = listaPagamentoOpcionaisPix != null ? listaPagamentoOpcionaisPix.FirstOrDefault(x => x.CdFormaPagamento == 70) : null;
                PagamentoTemPix = PagamentoPix != null;

                // A null transfer list makes the lifted comparison false, so online availability
                // then depends only on ListaPagamentosOriginal.
                PagamentoOnLine = (ListaPagamentosOriginal.Count(p => p.Online) > 0) || (listaPagamentoOpcionaisPix?.Count(p => p.Online) > 0);

                PagamentoNaEntrega = ListaPagamentosOriginal.Count(p => !p.Online) > 0;

                // Online options are listed first whenever any exist; otherwise the on-delivery
                // subset is shown.
                FiltrarListaDePagamentos(PagamentoOnLine);

                // Any previous slot choice is dropped so FinalizarCompra cannot reuse a window
                // from an earlier load.
                EntregaAtual = null;

                EntregaExpressa = Carrinho.inEntregaExpressa;

                // With no delivery windows PossuiAgenda stays false, so FinalizarCompra does not
                // demand a slot and EntregaAtual stays null.
                if (listaAgendamento == null || listaAgendamento.Count == 0)
                {
                    PossuiAgenda = false;
                    return;
                }

                ListaAgendamento = new ObservableCollection<EcomJanelaDeEntrega>(listaAgendamento);

                // Express delivery skips slot picking: PossuiAgenda is false and EntregaAtual is
                // filled with only the express flag, which gives FinalizarCompra a non-null
                // Entrega.
                if (Carrinho.inEntregaExpressa)
                {
                    PossuiAgenda = false;
                    EntregaAtual = new EcomEntrega { inEntregaExpressa = Carrinho.inEntregaExpressa };
                }
                else
                {
                    PossuiAgenda = true;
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

        /// <summary>
        /// Rebuilds ValorTotal from Carrinho.VlTotal on each call, so toggling the discount never
        /// subtracts it twice, then switches between the paid and no-payment-needed states and
        /// resets the chosen payment.
        /// </summary>
        public async void UtilizaDescontoValor(bool IsChecked)
        {
            DescontoValorIsChecked = IsChecked;

            this.ValorTotal = Carrinho.VlTotal;

            this.FrameNaoNecessitaPagamentoIsVisible = false;

            // VlReserva is always carried; Beneficios is set only when the discount is checked, so
            // an unchecked box means no server call and no discount.
            this.BeneficioUtilizado = new EcomBeneficio()
            {
                VlReserva = this.Carrinho?.VlReserva ?? 0,
            };

            if (DescontoValorIsChecked)
            {
                this.BeneficioUtilizado.Beneficios = new EcomBeneficioCliente()
                {
                    DescontoValor = this.BeneficioCliente?.DescontoValor ?? 0
                };
            }

            if(this.BeneficioUtilizado?.Beneficios?.DescontoValor > 0)
            {
                // The server's result replaces the whole BeneficioUtilizado; if it returns null
                // the conditional chains below yield null and the full cart total is kept.
                this.BeneficioUtilizado = await Ecommerce.CalculaBeneficiosPostAsync(this.BeneficioUtilizado.Beneficios);
            }

            // Example: VlTotal 100 and discount 120 gives ValorTotal 0 and no payment needed; a
            // discount of 30 gives ValorTotal 100 - 30 = 70.
            if (this.BeneficioUtilizado?.Beneficios?.DescontoValor >= this.ValorTotal)
            {
                this.ValorTotal = 0;
                this.FrameNaoNecessitaPagamentoIsVisible = true;
            }
            else
            {
                this.ValorTotal = this.Carrinho.VlTotal - (this.BeneficioUtilizado?.Beneficios?.DescontoValor ?? 0);
                this.FrameNaoNecessitaPagamentoIsVisible = false;
            }

            this.NecessitaPagamentoIsVisible = !this.FrameNaoNecessitaPagamentoIsVisible;

            if (this.NecessitaPagamentoIsVisible)
            {
                // Each setter calls Notify unconditionally, so reassigning the current values only
                // re-raises their change notifications.
                this.PedeCodigoDeSeguranca = this.PedeCodigoDeSeguranca;
                this.PedeTroco = this.PedeTroco;
                // The previous choice is cleared because its installments were computed for the
                // old ValorTotal.
                this.PagamentoAtual = null;
            }
            else
            {
                this.PedeCodigoDeSeguranca = false;
                this.PedeTroco = false;
                // A code 10 placeholder fills PagamentoAtual so that FinalizarCompra's check for a
                // selected payment passes when nothing has to be paid.
                this.PagamentoAtual = new EcomPgto() { CdFormaPagamento = 10 };
            }

            // Reruns the installment logic for the new PagamentoAtual; when it is null this only
            // hides the installment picker.
            this.SelecionarPagamento();
        }

        /// <summary>
        /// Runs synchronously because it awaits nothing; it clears the security-code and change
        /// flags before swapping the visible list.
        /// </summary>
        public async void FiltrarListaDePagamentos(bool isOnLine)
        {
            try
            {
                PedeCodigoDeSeguranca = false;
                PedeTroco = false;

                // An empty original list leaves ListaPagamentosFiltrada unchanged, so the previous
                // subset stays on screen.
                if (ListaPagamentosOriginal.Count() > 0)
                {
                    if (isOnLine)
                    {
                        ListaPagamentosFiltrada = new ObservableCollection<EcomPgto>(ListaPagamentosOriginal.Where(p => p.Online));
                    }
                    else
                    {
                        ListaPagamentosFiltrada = new ObservableCollection<EcomPgto>(ListaPagamentosOriginal.Where(p => !p.Online));
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Checks run in order (cart and items, slot, payment, security code or change amount, card
        /// reservation prompt), and each failure shows a message and returns before the cart is
        /// changed.
        /// </summary>
        private async Task FinalizarCompra()
        {
            try
            {
                // A zero or negative ValorTotal is rejected only when payment is required; the
                // cashback path that sets ValorTotal to 0 also hides NecessitaPagamentoIsVisible,
                // so it passes.
                if (Carrinho == null || ((ValorTotal <= 0 && NecessitaPagamentoIsVisible) || (Carrinho?.Itens?.Count ?? 0) == 0))
                {
                    await Global.MessageService.ShowMessageAsync("Não é possível finalizar pedido sem itens.", "Erro");
                    return;
                }

                if (PossuiAgenda && EntregaAtual == null)
                {
                    // The wording follows whether the address is a pickup point or a delivery
                    // address.
                    await Global.MessageService.ShowMessageAsync("Selecione o horário de " + (Global.EcomEndereco.EnderecoDeRetirada ? "retirada." : "entrega."), "Erro");
                    return;
                }

                if (PagamentoAtual == null)
                {
                    await Global.MessageService.ShowMessageAsync("Selecione a forma de pagamento.", "Erro");
                    return;
                }

                if (PagamentoAtual.Online)
                {
                    // For code 2 the security code must parse as an int, be non-negative and have
                    // at least three characters: "12" fails on length, "-123" fails as negative,
                    // and "12a" fails to parse.
                    if ((PagamentoAtual.CdFormaPagamento == 2)
                            && (!Int32.TryParse(PagamentoAtual.CodigoSeguranca, out int CodigoSeguranca) || (CodigoSeguranca < 0 || PagamentoAtual.CodigoSeguranca.Length < 3)))
                    {
                        await Global.MessageService.ShowMessageAsync("Código de Segurança inválido!", "Erro");
                        return;
                    }
                }
                else if (PagamentoAtual.PedeTroco)
                {
                    if (VlTroco <= 0)
                    {
                        await Global.MessageService.ShowMessageAsync("Informe se precisa de troco.", "Erro");
                        return;
                    }
                    if (VlTroco < this.ValorTotal)
                    {
                        await Global.MessageService.ShowMessageAsync(string.Format("Valor para troco não pode ser menor que {0:C2}.", ValorTotal), "Erro");
                        return;
                    }

                    // The upper bound is ValorTotal rounded up to the next multiple of 200: 250.40
                    // / 200 = 1.252, ceiling 2, so at most 400. A total of exactly 200 allows only
                    // 200.
                    decimal maior = ((int)(Math.Ceiling(ValorTotal / 200) * 200));

                    if (VlTroco > maior)
                    {
                        await Global.MessageService.ShowMessageAsync(string.Format("Valor para troco não pode ser maior que {0:C2}.", maior), "Erro");
                        return;
                    }
                }

                var continuar = true;
                // The reservation notice appears only for online, non-Pix payments with a positive
                // VlReserva; answering no leaves the cart unchanged and stays on the page.
                if ((PagamentoAtual.Online) && (Carrinho?.VlReserva ?? 0) > 0  && PagamentoAtual.CdFormaPagamento != 70)
                {
                    var mensagemReserva = $"Será feita uma reserva no cartão no valor de {(Carrinho?.VlReserva ?? 0):C2} para possíveis variações de peso ou substituições." +
                        $"\n\nA cobrança só será efetuada ao gerar o cupom fiscal, com o valor do cupom.";
                    continuar = await Global.MessageService.ShowMessageYesNoAsync(mensagemReserva, "Carrinho");
                    
                }

                if (continuar)
                {
                    // Convert.ToDecimal turns a null VlTroco into 0.
                    Carrinho.ValorParaTroco = Convert.ToDecimal(VlTroco);
                    Carrinho.AceitaTroca = AceitaTroca;
                    Carrinho.Pagamento = PagamentoAtual;
                    Carrinho.Entrega = EntregaAtual;
                    Carrinho.Obs = Observacao;

                    Dictionary<string, string> detalhes = new Dictionary<string, string>();
                    // Each summary key is added once; a repeated Add with the same key would
                    // throw.
                    detalhes.Add("Entrega", Global.EcomEndereco.EnderecoDeRetirada ? "Retirar em " + Global.EcomEndereco.EnderecoNome : "Receber em " + Global.EcomEndereco.EnderecoNome);

                    if (Carrinho.Entrega != null)
                    {
                        if (Carrinho.inEntregaExpressa)
                        {
                            // Express entries have no chosen window, so the entry's ToString is
                            // shown instead of its Agendamento text.
                            detalhes.Add("Agendamento", Carrinho.Entrega.ToString());
                        }
                        else
                        {
                            detalhes.Add("Agendamento", Carrinho.Entrega.Agendamento);
                        }
                    }

                    detalhes.Add("Produtos", String.Format("{0:C2}", Carrinho.Valor));
                    // The discount line adds the cart's own discounts to the cashback discount,
                    // which is not part of Carrinho's totals.
                    detalhes.Add("Descontos", String.Format("{0:C2}", (Carrinho?.VlTotalDescontos ?? 0) + (this.BeneficioUtilizado?.Beneficios?.DescontoValor ?? 0)));

                    if (!Global.EcomEndereco.EnderecoDeRetirada)
                    {
                        // Freight is listed only for delivery addresses; a zero value is shown as
                        // "Grátis".
                        detalhes.Add("Frete", Carrinho.VlFrete == 0 ? "Grátis" : String.Format("{0:C2}", Carrinho.VlFrete));
                    }

                    if (ParcelaAtual?.qtdParcelas > 1)
                    {
                        // The installment text is appended only when more than one installment is
                        // chosen.
                        detalhes.Add("Valor total", String.Format("{0:C2} ({1})", ValorTotal, ParcelaAtual.Mensagem));
                    }
                    else
                    {
                        detalhes.Add("Valor total", String.Format("{0:C2}", ValorTotal));
                    }

                    if (this.ValorTotal <= 0 && !this.NecessitaPagamentoIsVisible)
                    {
                        detalhes.Add("Pagamento", "Não necessita de pagamento");
                    }
                    else if (PagamentoAtual.Online)
                    {
                        // Online payments with codes other than 2 and 70 add no payment line.
                        if (PagamentoAtual.CdFormaPagamento == 2)
                        {
                            detalhes.Add("Pagamento", Carrinho.Pagamento.Numero);
                        }
                        else if (PagamentoAtual.CdFormaPagamento == 70)
                        {
                            detalhes.Add("Pagamento", Carrinho.Pagamento.NmFormaPagamento);
                        }
                    }
                    else
                    {
                        detalhes.Add("Pagamento", Carrinho.Pagamento.NmFormaPagamento + " - " + Carrinho.Pagamento.NmTefCartao);
                    }

                    if (Global.UsuarioGlobal?.UsaCRM ?? false)
                    {
                        detalhes.Add("Novas " + this.TxtPontos.ToLower(), Carrinho.QtPontos.ToString());
                    }
                    // Set before the modal opens so the load that may run when the page reappears
                    // is skipped.
                    naoRecarregarPagina = true;

                    // The finalization page receives the filled cart, the summary, the installment
                    // count (null when none was chosen) and the benefit to apply.
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(new Views.Finalizacao(Carrinho, detalhes, ParcelaAtual?.qtdParcelas, BeneficioUtilizado), true);
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
