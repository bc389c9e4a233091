/*
 * Drives the store's home tab. It loads two banner carousels, the TV offers and the in-store
 * coupons, and keeps the cart count, cart total and unread-notification badge up to date. The
 * constructor wires the commands and starts Load, the cart refresh and the notification fetch
 * without awaiting them. It then listens on MessagingCenter for cart and address changes.
 * AdicionarProduto publishes "AtualizarCarrinho", and this same instance also handles it, so
 * adding an offer loops back into syncing the offer list and the cart totals. The IsBusy flag is
 * shared by Load, AdicionarProduto and AtivarPromocao, so whichever is running makes the others
 * return without doing anything.
 */
using Api;
using System;
using Model;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Util.Enum;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Linq;
using FFImageLoading.Forms;

namespace eCommerce.ViewModel
{
    public class TabHomePageViewModel : ViewModelBase
    {
        #region Commands
        public ICommand AdicionarProdutoCommand { get; set; }
        public ICommand DetalhesDoProdutoCommand { get; set; }
        public ICommand ClicouBannerCommand { get; set; }
        public ICommand AbrirCarrinhoCommand { get; set; }
        #endregion Commands

        /// <summary>
        /// Index of the visible slide in the first carousel; the Load timer advances it every five
        /// seconds, wrapping around.
        /// </summary>
        private int _posicaoBanner1;
        public int PosicaoBanner1
        {
            get { return _posicaoBanner1; }
            set
            {
                _posicaoBanner1 = value;
                Notify("PosicaoBanner1");
            }
        }

        private int _posicaoBanner2;
        public int PosicaoBanner2
        {
            get { return _posicaoBanner2; }
            set
            {
                _posicaoBanner2 = value;
                Notify("PosicaoBanner2");
            }
        }

        /// <summary>
        /// When the API returns a single banner it is duplicated, so this list holds two identical
        /// items rather than one.
        /// </summary>
        private ObservableCollection<EcomBanner> _banners1;
        public ObservableCollection<EcomBanner> Banners1
        {
            get { return _banners1; }
            set
            {
                _banners1 = value;
                Notify("Banners1");
            }
        }

        private ObservableCollection<EcomBanner> _banners2;
        public ObservableCollection<EcomBanner> Banners2
        {
            get { return _banners2; }
            set
            {
                _banners2 = value;
                Notify("Banners2");
            }
        }

        /// <summary>
        /// Only offers with Preco &gt; 0 when filled by Load; the address handler stores the list
        /// as returned, and the add and cart handlers mutate items in place.
        /// </summary>
        private ObservableCollection<EcomProduto> _ofertasDaTV;
        public ObservableCollection<EcomProduto> OfertasDaTV
        {
            get { return _ofertasDaTV; }
            set
            {
                _ofertasDaTV = value;
                Notify("OfertasDaTV");
            }
        }

        private ObservableCollection<EcomProduto> _cuponsParaLoja;
        public ObservableCollection<EcomProduto> CuponsParaLoja
        {
            get { return _cuponsParaLoja; }
            set
            {
                _cuponsParaLoja = value;
                Notify("CuponsParaLoja");
            }
        }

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

        private bool _banners1IsVisible;
        public bool Banners1IsVisible
        {
            get { return _banners1IsVisible; }
            set
            {
                _banners1IsVisible = value;
                Notify("Banners1IsVisible");
            }
        }

        private bool _ofertasDaTVIsVisible;
        public bool OfertasDaTVIsVisible
        {
            get { return _ofertasDaTVIsVisible; }
            set
            {
                _ofertasDaTVIsVisible = value;
                Notify("OfertasDaTVIsVisible");
            }
        }

        private bool _banners2IsVisible;
        public bool Banners2IsVisible
        {
            get { return _banners2IsVisible; }
            set
            {
                _banners2IsVisible = value;
                Notify("Banners2IsVisible");
            }
        }

        private bool _indicator1IsVisible;
        public bool Indicator1IsVisible
        {
            get { return _indicator1IsVisible; }
            set
            {
                _indicator1IsVisible = value;
                Notify("Indicator1IsVisible");
            }
        }

        private bool _indicator2IsVisible;
        public bool Indicator2IsVisible
        {
            get { return _indicator2IsVisible; }
            set
            {
                _indicator2IsVisible = value;
                Notify("Indicator2IsVisible");
            }
        }

        private bool _cuponsParaLojaIsVisible;
        public bool CuponsParaLojaIsVisible
        {
            get { return _cuponsParaLojaIsVisible; }
            set
            {
                _cuponsParaLojaIsVisible = value;
                Notify("CuponsParaLojaIsVisible");
            }
        }

        /// <summary>
        /// Fixed at construction; guests are routed to VerificarAcessoUsuarioConvidado instead of
        /// cart actions, and never fetch cart totals or notifications.
        /// </summary>
        private readonly bool _IsConvidado;

        /// <summary>
        /// Text configured on the current user wins; the fixed label is used when there is no user
        /// or the text is empty. No change notification is raised, so the value is read once per
        /// binding.
        /// </summary>
        public string TxtOfertasParaVc
        {
            get
            {
                if (!string.IsNullOrEmpty(Global.UsuarioGlobal?.AppTxOfertaTV))
                    return Global.UsuarioGlobal.AppTxOfertaTV;
                else
                    return "Ofertas da TV";
            }
        }

        public string TxtCuponsParaLoja
        {
            get
            {
                if (!string.IsNullOrEmpty(Global.UsuarioGlobal?.AppTxCupom))
                    return Global.UsuarioGlobal.AppTxCupom;
                else
                    return "Cupons para usar em nossas lojas";
            }
        }

        private decimal _valorCarrinho;
        public decimal ValorCarrinho
        {
            get { return _valorCarrinho; }
            set
            {
                _valorCarrinho = value;
                Notify("ValorCarrinho");
            }
        }

        private int _qtdItensNoCarrinho;
        public int QtdItensNoCarrinho
        {
            get { return _qtdItensNoCarrinho; }
            set
            {
                _qtdItensNoCarrinho = value;
                Notify("QtdItensNoCarrinho");
            }
        }

        private int _qtdNotificacoes;
        public int QtdNotificacoes
        {
            get { return _qtdNotificacoes; }
            set
            {
                _qtdNotificacoes = value;
                Notify("QtdNotificacoes");
            }
        }

        /// <summary>
        /// isConvidado marks a guest session and gates every cart-related action below.
        /// </summary>
        public TabHomePageViewModel(bool isConvidado)
        {
            _IsConvidado = isConvidado;

            #region Commands

            AdicionarProdutoCommand = new Xamarin.Forms.Command<EcomProduto>(async (produto) => await AdicionarProduto(produto));

            DetalhesDoProdutoCommand = new Xamarin.Forms.Command<EcomProduto>(async (produto) => await DetalhesDoProduto(produto));

            ClicouBannerCommand = new Xamarin.Forms.Command<EcomBanner>(async (ecomBanner) => await ClicouBanner(ecomBanner));

            AbrirCarrinhoCommand = new Xamarin.Forms.Command(async () => await AbrirCarrinho());
            #endregion

            // Not awaited: the constructor returns while banners and offers are still loading, and
            // IsBusy stays true until Load finishes.
            Load();

            // Cart-change handler. Items with CdProduto > 0 are matched by code in OfertasDaTV and
            // have their quantities copied over. Any other value reloads the whole page. Nothing
            // is matched or reloaded while OfertasDaTV is null or empty, but the cart totals are
            // refreshed in every case.
            MessagingCenter.Subscribe<ViewModelBase, EcomProduto>(this, "AtualizarCarrinho", async (sender, produto) =>
            {
                if (OfertasDaTV?.Count() > 0)
                {
                    if (produto.CdProduto > 0)
                    {
                        var prod = OfertasDaTV.FirstOrDefault(p => p.CdProduto == produto.CdProduto);
                        if (prod != null)
                        {
                            prod.QtPedido = produto.QtPedido;
                            prod.QtCarrinho = produto.QtPedido;

                            // Reassigning the item at its own index raises a Replace change on the
                            // collection, so the list redraws the row.
                            OfertasDaTV[OfertasDaTV.IndexOf(prod)] = prod;
                        }
                    }
                    else
                        await Load();
                }

                await AtualizaCarrinho();
            });
            // Fires when a delivery address becomes available; the TV offers are fetched again for
            // that address's branch, or branch 0 when none is set.
            MessagingCenter.Subscribe<ContentPage, string>(this, "JaTemEnderecoCarrinho", async (sender, args) =>
            {
                try
                {
                    var ofertas = await Ecommerce.ListaOfertasDaTVGetAsync(Global.CdEmpresa, Global.EcomEndereco?.CdFilialEcom ?? 0);
                    Global.TrataProdutosEntregaExpressa(ofertas);
                    if (ofertas.Count > 0)
                    {
                        OfertasDaTVIsVisible = true;
                        OfertasDaTV = new ObservableCollection<EcomProduto>(ofertas);
                    }
                    else
                    {
                        OfertasDaTVIsVisible = false;
                        OfertasDaTV = null;
                    }
                }
                catch (Exception ex)
                {
                    await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
                }
            });

            // Fire-and-forget: the calls start without being awaited.
            AtualizaCarrinho().ConfigureAwait(false);
            BuscaNotificacoes().ConfigureAwait(false);
        }

        /// <summary>
        /// Counts the notifications not flagged InLida among those returned for the arguments (1,
        /// 20); guests keep the default of 0.
        /// </summary>
        private async Task BuscaNotificacoes()
        {
            if (!_IsConvidado)
            {
                var notificacoes = await Api.Notificacao.ListaNotificacaoGetAsync(1, 20);
                QtdNotificacoes = notificacoes.Where(not => !not.InLida).Select(not => not.IdNotificacao).Count();
            }
        }

        /// <summary>
        /// Two sequential calls fill the badge count and the total. If the second call fails, the
        /// count has already been updated but the total has not, and the error text is shown.
        /// </summary>
        private async Task AtualizaCarrinho()
        {
            if (!_IsConvidado)
            {
                try
                {
                    QtdItensNoCarrinho = await Api.Ecommerce.QtdItensCarrinhoGetAsync();
                    ValorCarrinho = await Api.Ecommerce.CarrinhoValorTotalGetAsync();
                }
                catch (Exception ex)
                {
                    await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
                }
            }
        }

        /// <summary>
        /// Relies on the cached QtdItensNoCarrinho from the last refresh, not a fresh server query.
        /// </summary>
        private async Task AbrirCarrinho()
        {
            if (_IsConvidado)
                VerificarAcessoUsuarioConvidado();
            else if (QtdItensNoCarrinho > 0)
                await Global.NavigationService.NavigateToCarrinho();
            else
                await Global.MessageService.ShowMessageAsync("Seu carrinho está vazio!", "Aviso");
        }

        /// <summary>
        /// The two branches are independent: a banner with products and a link first navigates to
        /// its product list and then still asks whether to open the external site.
        /// </summary>
        private async Task ClicouBanner(EcomBanner ecomBanner)
        {
            if (ecomBanner.qtProdutos > 0)
                await Global.NavigationService.NavigateToBannerProduto(_IsConvidado, ecomBanner.cdBanner);

            if (!string.IsNullOrEmpty(ecomBanner.link))
            {
                if (await Global.MessageService.ShowMessageYesNoAsync(
                    "Você será redirecionado para um site fora do aplicativo. \n\nDeseja Continuar", "Site"))
                {
                    try
                    {
                        await Browser.OpenAsync(ecomBanner.link, BrowserLaunchMode.SystemPreferred);
                    }
                    catch (Exception)
                    {
                        await Global.MessageService.ShowMessageAsync("Não foi possível abrir a URL informada.", "Erro");
                    }
                }
            }
        }

        /// <summary>
        /// Adds one unit of an offer to the server cart. The 99 cap is checked against QtdInteira +
        /// 1. QtdInteira is then set to 1 so the post sends a single unit. The local cart quantity
        /// grows by one unit or by one Fracionamento step; with Fracionamento 3 and QtCarrinho 6 it
        /// becomes 9.
        /// </summary>
        private async Task AdicionarProduto(EcomProduto produto)
        {
            if (_IsConvidado)
                VerificarAcessoUsuarioConvidado();
            else
            {
                // Shared busy flag: a tap during Load or another add is dropped, not queued.
                if (IsBusy)
                    return;

                int qtdAddOrRemove = 1;
                var qtd = produto.QtdInteira + qtdAddOrRemove;
                IsBusy = true;
                try
                {
                    // Without a chosen address the user is sent to address selection and nothing
                    // is added.
                    if (Global.EcomEndereco == null)
                        await Global.NavigationService.NavigateToSelecaoEndereco(_IsConvidado);
                    else if (qtd > 99)
                        await Global.MessageService.ShowMessageAsync("Quantidade do item pedido não pode ultrapassar 99.", "Erro");
                    else
                    {
                        produto.QtdInteira = qtdAddOrRemove;
                        await Ecommerce.EnviarProdutoPostAsync(produto, Global.EcomEndereco.CdFilialEcom);

                        if (produto.Fracionamento == 0)
                            produto.QtCarrinho += qtdAddOrRemove;
                        else
                            produto.QtCarrinho += qtdAddOrRemove * produto.Fracionamento;

                        produto.QtPedido = produto.QtCarrinho;

                        OfertasDaTV[OfertasDaTV.IndexOf(produto)] = produto;
                        // Received by this instance's own subscription, which copies QtPedido back
                        // into the offer and refreshes the cart totals.
                        MessagingCenter.Send<ViewModelBase, EcomProduto>(this, "AtualizarCarrinho", produto);
                    }
                }
                catch (Exception ex)
                {
                    // Restores the QtdInteira value from before the tap; for example, 4 becomes
                    // qtd 5 and goes back to 5 - 1 = 4.
                    produto.QtdInteira = qtd - qtdAddOrRemove;
                    await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }
        /// <summary>
        /// When QtdInteira is 0 it is rebuilt from the cart quantity before opening the detail
        /// page; for example, QtCarrinho 6 with Fracionamento 3 gives 2, and Fracionamento 0 takes
        /// QtCarrinho as is.
        /// </summary>
        private async Task DetalhesDoProduto(EcomProduto produto)
        {
            if (produto.QtdInteira == 0)
            {
                if (produto.Fracionamento == 0)
                    produto.QtdInteira = Convert.ToInt32(produto.QtCarrinho);
                else
                    produto.QtdInteira = Convert.ToInt32(produto.QtCarrinho / produto.Fracionamento);
            }
            await Global.NavigationService.NavigateToProdutoDetalhe(produto, _IsConvidado);
        }

        /// <summary>
        /// Fetches everything in sequence and only then assigns the bindable properties. If any
        /// fetch after the address step throws, the error text is shown and the previously
        /// displayed collections stay as they were.
        /// </summary>
        private async Task Load()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                try
                {
                    // Failures here are ignored so the page can still load. The global address is
                    // replaced only by one with a branch code above 0, otherwise the existing one
                    // is kept.
                    var enderecoCesta = await Api.Endereco.EnderecoCestaGetAsync();
                    if (enderecoCesta != null && enderecoCesta.CdFilialEcom > 0)
                        Global.EcomEndereco = enderecoCesta;
                }
                catch { }

                var listaBanner1 = await Api.Banners.ListaBannersAppGetAsync(Global.CdEmpresa, TipoBanner.BANNER_TV_EMBAIXO);

                // Offers depend on the address resolved just above; with no address, branch 0 is
                // requested.
                var ofertasDaTV = await Api.Ecommerce.ListaOfertasDaTVGetAsync(Global.CdEmpresa, Global.EcomEndereco?.CdFilialEcom ?? 0);
                Global.TrataProdutosEntregaExpressa(ofertasDaTV);

                var listaBanner2 = await Api.Banners.ListaBannersAppGetAsync(Global.CdEmpresa, TipoBanner.Feira_promoção);
                var cuponsParaLoja = await Api.Ecommerce.ListaCuponsParaLojaGetAsync(Global.CdEmpresa);

                #region Banner
                if (listaBanner1.Count > 0)
                {
                    Banners1IsVisible = true;

                    // A single banner is doubled, so the carousel gets two slides; no indicator or
                    // auto-advance timer is started for it.
                    if (listaBanner1.Count == 1)
                        listaBanner1.Add(listaBanner1.FirstOrDefault());
                    else
                    {
                        Indicator1IsVisible = true;
                        // Device.StartTimer repeats while the callback returns true. With 3
                        // banners the position runs 0, 1, 2, 0. The first tick comes after
                        // Banners1 is assigned below.
                        Device.StartTimer(TimeSpan.FromSeconds(5), () =>
                        {
                            PosicaoBanner1 = (PosicaoBanner1 + 1) % listaBanner1.Count;
                            // After a later Load assigns a list with different contents, or null,
                            // this returns false and the old timer stops. Comparison uses
                            // EcomBanner equality.
                            return Banners1?.SequenceEqual(listaBanner1) == true; // runs while these banners are shown
                        });
                    }
                    Banners1 = new ObservableCollection<EcomBanner>(listaBanner1);
                }
                else
                {
                    Banners1IsVisible = false;
                    Banners1 = null;
                }
                #endregion

                #region Ofertas da TV
                // Offers without a positive price are dropped. If none remain, the section is
                // hidden and the collection set to null.
                if (ofertasDaTV.Where(x => x.Preco > 0).Count() > 0)
                {
                    OfertasDaTVIsVisible = true;
                    OfertasDaTV = new ObservableCollection<EcomProduto>(ofertasDaTV.Where(x => x.Preco > 0));
                }
                else
                {
                    OfertasDaTVIsVisible = false;
                    OfertasDaTV = null;
                }
                #endregion

                #region Banner 2
                if (listaBanner2.Count > 0)
                {
                    Banners2IsVisible = true;

                    if (listaBanner2.Count == 1)
                        listaBanner2.Add(listaBanner2.FirstOrDefault());
                    else
                    {
                        Indicator2IsVisible = true;
                        // Same auto-advance as the first carousel, bound to its own list and
                        // position.
                        Device.StartTimer(TimeSpan.FromSeconds(5), () =>
                        {
                            PosicaoBanner2 = (PosicaoBanner2 + 1) % listaBanner2.Count;
                            return Banners2?.SequenceEqual(listaBanner2) == true; // runs while these banners are shown
                        });
                    }
                    Banners2 = new ObservableCollection<EcomBanner>(listaBanner2);
                }
                else
                {
                    Banners2IsVisible = false;
                    Banners2 = null;
                }
                #endregion

                #region Cupons pra Loja
                if (cuponsParaLoja.Count > 0)
                {
                    CuponsParaLojaIsVisible = true;
                    CuponsParaLoja = new ObservableCollection<EcomProduto>(cuponsParaLoja);
                }
                else
                {
                    CuponsParaLojaIsVisible = false;
                    CuponsParaLoja = null;
                }
                #endregion
            }
            catch (Exception ex)
            {
                await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
            }
            finally { IsBusy = false; }
        }
        /// <summary>
        /// Activates an in-store coupon using CdOferta and CdProduto. It returns silently while
        /// IsBusy is set. Errors are rethrown to the caller, with IsBusy cleared in either case.
        /// </summary>
        internal async Task AtivarPromocao(EcomProduto produto)
        {
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                await Ecommerce.AtivarCupomPraLojaPutAsync(produto.CdOferta, produto.CdProduto, Global.CdEmpresa);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally { IsBusy = false; }
        }
    }
}
