/*
 * Shows the products the customer has already bought and lets them change cart quantities, toggle
 * favourites, open details and filter or sort that list. ExecuteLoadCommand fills
 * _listaProdutosOriginal from the API with Comprado set. ListaProdutos is the bound list, rebuilt
 * from that original by FiltrarLista or reset by LimparFiltros. Cart actions call the API, replace
 * the item in ListaProdutos by index so the row redraws, and broadcast "AtualizarCarrinho" so
 * other view models stay in step. MessagingCenter subscriptions react to the Filtros page and to
 * cart changes. IsBusy acts as a gate that makes the add, remove, favourite, load and filter
 * actions return early while another of them runs.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Model;
using Xamarin.Forms;

namespace eCommerce.ViewModel
{
    public class JaCompreiViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for IsBusy, which guards against overlapping API calls from repeated taps.
        /// </summary>
        bool _isBusy;
        private bool _temFiltro;
        /// <summary>
        /// Bound list, possibly filtered and sorted; always built from _listaProdutosOriginal.
        /// </summary>
        ObservableCollection<EcomProduto> _listaProdutos;
        /// <summary>
        /// Unfiltered result of the last load; every filter pass and every reset starts from this
        /// list.
        /// </summary>
        IList<EcomProduto> _listaProdutosOriginal;
        /// <summary>
        /// Guest flag: cart and favourite actions call VerificarAcessoUsuarioConvidado and return
        /// before any API call; navigation calls pass it on.
        /// </summary>
        private readonly bool _IsConvidado;

        public ICommand LoadCommand { get; set; }
        public ICommand AdicionarProdutosCommand { get; set; }
        public ICommand RemoverProdutosCommand { get; set; }
        public ICommand FavoritarCommand { get; set; }
        public ICommand DetalhesDoProdutoCommand { get; set; }
        public ICommand MostrarFiltrosCommand { get; set; }

        /// <summary>
        /// Step in whole units; with Fracionamento 6, one tap moves QtdInteira by 1 but QtCarrinho
        /// by 6.
        /// </summary>
        private const int QtdAddOrRemove = 1;

        /// <summary>
        /// Set to true at the start of each guarded action and cleared in a finally block, so an
        /// exception never leaves the screen locked.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return this._isBusy;
            }

            set
            {
                this._isBusy = value;
                Notify("IsBusy");
            }
        }

        /// <summary>
        /// True when at least one filter group has a checked item, as worked out in FiltrarLista.
        /// </summary>
        public bool TemFiltro
        {
            get
            {
                return this._temFiltro;
            }

            set
            {
                this._temFiltro = value;
                Notify("TemFiltro");
            }
        }

        public ObservableCollection<EcomProduto> ListaProdutos
        {
            get
            {
                return this._listaProdutos;
            }

            set
            {
                this._listaProdutos = value;
                Notify("ListaProdutos");
            }
        }

        /// <summary>
        /// Both lists start empty so LimparFiltros and MostrarFiltros have a non-null source before
        /// the first load finishes.
        /// </summary>
        public JaCompreiViewModel(bool isConvidado)
        {
            this._IsConvidado = isConvidado;
            this.ListaProdutos = new ObservableCollection<EcomProduto>();
            _listaProdutosOriginal = new List<EcomProduto>();

            LoadCommand = new Command(async () => await this.ExecuteLoadCommand());
            AdicionarProdutosCommand = new Command<EcomProduto>(async (produto) => await AdicionarProdutos(produto));
            RemoverProdutosCommand = new Command<EcomProduto>(async (produto) => await RemoverProdutos(produto));
            FavoritarCommand = new Command<EcomProduto>(async (produto) => await Favoritar(produto));
            DetalhesDoProdutoCommand = new Command<EcomProduto>(async (produto) => await DetalhesDoProduto(produto));

            this.MostrarFiltrosCommand = new Command(async () => await this.MostrarFiltros());

            // Acts only when the argument is "JaComprei", the key MostrarFiltros gives the Filtros
            // page, so filter events meant for other screens are ignored.
            MessagingCenter.Subscribe<Views.Filtros, string>(this, "Filtrar", (sender, args) =>
            {
                if (args == "JaComprei")
                {
                    FiltrarLista();
                }
            });

            MessagingCenter.Subscribe<Views.Filtros, string>(this, "LimparFiltro", (sender, args) =>
            {
                if (args == "JaComprei")
                {
                    LimparFiltros();
                }
            });

            // Keeps quantities in step with changes made elsewhere; messages this view model sends
            // itself under the same name also reach this handler. Nothing happens until a load has
            // filled the original list.
            MessagingCenter.Subscribe<ViewModelBase, EcomProduto>(this, "AtualizarCarrinho", async (sender, produto) =>
            {
                if ((this._listaProdutosOriginal?.Count() > 0))
                {
                    if (produto.CdProduto > 0)
                    {
                        var prod = _listaProdutosOriginal.FirstOrDefault(p => p.CdProduto == produto.CdProduto);
                        if (prod != null)
                        {
                            // Both the order quantity and the cart quantity take the sender's
                            // QtPedido, which is why AdicionarProdutos mirrors QtCarrinho into
                            // QtPedido before sending.
                            prod.QtPedido = produto.QtPedido;
                            prod.QtCarrinho = produto.QtPedido; //Pega a quantidade do Carrinho da pagina de detalhe.
                            _listaProdutosOriginal[_listaProdutosOriginal.IndexOf(prod)] = prod;

                            // The product is only found here if the current filter shows it;
                            // assigning by index raises a Replace change so the row redraws.
                            var item = ListaProdutos.FirstOrDefault(p => p.CdProduto == prod.CdProduto);
                            if (item != null)
                                ListaProdutos[ListaProdutos.IndexOf(item)] = prod;
                        }
                    }
                    else //Itens Adicionados
                    {
                        // Reloads everything, which also clears any active filter because
                        // ExecuteLoadCommand starts with LimparFiltros.
                        await ExecuteLoadCommand();
                    }
                }
            });
        }

        private async Task DetalhesDoProduto(EcomProduto produto) => await Global.NavigationService.NavigateToProdutoDetalhe(produto, this._IsConvidado);

        /// <summary>
        /// Removes one unit: when QtdInteira is 1 it drops to 0 and the product is removed from the
        /// cart through the API; when it is 3 it drops to 2 and the new value is sent with
        /// AlterarProdutoPutAsync. Nothing happens when QtdInteira is already 0.
        /// </summary>
        private async Task RemoverProdutos(EcomProduto produto)
        {
            if (this._IsConvidado)
            {
                VerificarAcessoUsuarioConvidado();
                return;
            }

            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                if (produto.QtdInteira > 0)
                {
                    produto.QtdInteira = produto.QtdInteira - QtdAddOrRemove;

                    if (produto.QtdInteira <= 0)
                    {
                         // The zero reset below runs only after the API call returns, so a failed
                         // call leaves the cart fields unchanged.
                         await Api.Ecommerce.RemoverProdutoPutAsync(produto.CdProduto);
                        //Alterado para resetar a Qtd e evitar bug
                        //Qtd Interira negativa
                        produto.QtdInteira = 0;
                        produto.QtCarrinho = 0;
                    }
                    else
                    {
                        // The decremented QtdInteira is already on produto, so the API gets the
                        // new quantity.
                        await Api.Ecommerce.AlterarProdutoPutAsync(produto);

                        if (produto.Fracionamento == 0)
                            produto.QtCarrinho -= QtdAddOrRemove;
                        else
                            produto.QtCarrinho -= (QtdAddOrRemove * produto.Fracionamento);
                    }

                    // Same reference written back at its own index to raise a change notification
                    // for the row.
                    ListaProdutos[ListaProdutos.IndexOf(produto)] = produto;

                    MessagingCenter.Send<ViewModelBase, EcomProduto>(this, "AtualizarCarrinho", produto);
                }
            }
            catch (System.Exception ex)
            {
                // Undoes the decrement; QtCarrinho needs no rollback because it changes only after
                // a successful API call.
                produto.QtdInteira += QtdAddOrRemove;
                await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Validation runs before IsBusy is set, so a rejected tap never blocks the screen.
        /// Example: QtdInteira 99 gives 100 and the limit message; QtdInteira 4 with
        /// QtDisponivelInteiro 4 gives 5 and "Quantidade disponível: 4".
        /// </summary>
        private async Task AdicionarProdutos(EcomProduto produto)
        {
            if (this._IsConvidado)
            {
                VerificarAcessoUsuarioConvidado();
                return;
            }

            if (IsBusy)
                return;

            var qtd = produto.QtdInteira + QtdAddOrRemove;
            if (qtd > 99)
            {
                await Global.MessageService.ShowMessageAsync("Quantidade do item pedido não pode ultrapassar 99.", "Erro");
                return;
            }

            if (qtd > produto.QtDisponivelInteiro)
            {
                await Global.MessageService.ShowMessageAsync($"Quantidade disponível: {produto.QtDisponivelInteiro}", "Ops!");
                return;
            }

            IsBusy = true;

            try
            {
                // QtdInteira is set to the step itself, not to qtd, so the POST carries a quantity
                // of one unit.
                produto.QtdInteira = QtdAddOrRemove;

                await Api.Ecommerce.EnviarProdutoPostAsync(produto, Global.EcomEndereco.CdFilialEcom);

                // Cart total grows by one unit, or by Fracionamento when the product is sold in
                // fractions.
                if (produto.Fracionamento == 0)
                    produto.QtCarrinho += QtdAddOrRemove;
                else
                    produto.QtCarrinho += (QtdAddOrRemove * produto.Fracionamento);

                // Mirrored so the AtualizarCarrinho handler, which reads QtPedido, copies the new
                // total.
                produto.QtPedido = produto.QtCarrinho;

                ListaProdutos[ListaProdutos.IndexOf(produto)] = produto;

                MessagingCenter.Send<ViewModelBase, EcomProduto>(this, "AtualizarCarrinho", produto);
            }
            catch (System.Exception ex)
            {
                // Restores QtdInteira to its value before the tap, since qtd is that value plus
                // one.
                produto.QtdInteira = qtd - QtdAddOrRemove;
                await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Toggles the favourite through the API and stores the Boolean the API returns as the new
        /// Favorito value; no cart message is sent.
        /// </summary>
        private async Task Favoritar(EcomProduto produto)
        {
            if (this._IsConvidado)
            {
                VerificarAcessoUsuarioConvidado();
                return;
            }

            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                if (produto.Favorito) { produto.Favorito = await Api.Ecommerce.ExcluirFavoritoDeleteAsync(Global.CdEmpresa, produto.CdProduto); }
                else { produto.Favorito = await Api.Ecommerce.IncluirFavoritoPostAsync(Global.CdEmpresa, produto.CdProduto); }
                ListaProdutos[ListaProdutos.IndexOf(produto)] = produto;
            }
            catch (System.Exception ex)
            {
                await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// LimparFiltros runs before the busy check, so even a skipped load resets ListaProdutos to
        /// the original list.
        /// </summary>
        async Task ExecuteLoadCommand()
        {
            LimparFiltros();

            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // Without a delivery address there is no branch to query, so the user is sent to
                // address selection; finally still clears IsBusy.
                if (Global.EcomEndereco == null)
                {
                    await Global.NavigationService.NavigateToSelecaoEndereco(this._IsConvidado);
                    return;
                }


                var filtro = new EcomFiltro()
                {
                    Comprado = true
                };

                // Comprado restricts the query to products already bought; the result replaces the
                // original list wholesale.
                this._listaProdutosOriginal = await Api.Ecommerce.ListaProdutosGetAsync(Global.CdEmpresa, Global.EcomEndereco?.CdFilialEcom ?? 0, filtro);

                // ToList hands over a new list, so items added to or removed from it there do not
                // reach _listaProdutosOriginal.
                Global.TrataProdutosEntregaExpressa(_listaProdutosOriginal.ToList(), false, 0);


                ListaProdutos = new ObservableCollection<EcomProduto>(_listaProdutosOriginal);

            }
            catch (System.Exception ex)
            {
                await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
            }
            finally
            {
                IsBusy = false;
            }
        }

        async Task MostrarFiltros()
        {
            // Passes a copy of the original list and the key "JaComprei", the key the
            // constructor's subscriptions test for.
            await Application.Current.MainPage.Navigation.PushAsync(new Views.Filtros(this._listaProdutosOriginal.ToList(), "JaComprei"));
        }

        /// <summary>
        /// Clearing Global.EcomFiltro means a later FiltrarLista finds no groups and falls back to
        /// the full list.
        /// </summary>
        void LimparFiltros()
        {
            Global.EcomFiltro = null;
            TemFiltro = false;
            ListaProdutos = new ObservableCollection<EcomProduto>(this._listaProdutosOriginal);
        }

        /// <summary>
        /// Declared async void because it is called from a message handler; every exception is
        /// caught here. Groups combine as AND: the first group with a checked item filters the
        /// original list and each later one narrows the result. Inside Categorias, Restricao, Pais
        /// and Marcas the join keeps products matching any checked item, so checking two brands
        /// keeps products of either brand. Inside StatusProduto each checked item narrows further,
        /// so Promocao plus Favoritos keeps only favourites on promotion.
        /// </summary>
        async void FiltrarLista()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // Reset first so it ends up true only if some group has a checked item.
                TemFiltro = false;

                if (Global.EcomFiltro?.Tipos?.Count() > 0)
                {
                    List<EcomProduto> produtos = null;

                    foreach (var item in Global.EcomFiltro.Tipos)
                    {
                        if (item.FiltrosItens.Count(m => m.Checked) > 0)
                        {
                            TemFiltro = true;
                        }
                        else
                        {
                            // Groups with nothing checked are skipped and do not narrow the list.
                            continue;
                        }

                        switch (item.Codigo)
                        {
                            #region "Status Produto"
                            case FiltrosTipo.StatusProduto:
                                foreach (var itemStatus in item.FiltrosItens)
                                {
                                    if (!itemStatus.Checked)
                                        continue;

                                    switch (itemStatus.Codigo)
                                    {
                                        #region Já Comprei

                                        case FiltrosTipoItens.Comprei:
                                            if (produtos != null)
                                                produtos = produtos.Where(t => t.Comprado).ToList();
                                            else
                                                produtos = _listaProdutosOriginal.Where(t => t.Comprado).ToList();
                                            break;

                                        #endregion

                                        #region Em Promoção

                                        case FiltrosTipoItens.Promocao:
                                            if (produtos != null)
                                                produtos = produtos.Where(t => t.InPromocao).ToList();
                                            else
                                                produtos = _listaProdutosOriginal.Where(t => t.InPromocao).ToList();
                                            break;

                                        #endregion

                                        #region Meus Favoritos

                                        case FiltrosTipoItens.Favoritos:
                                            if (produtos != null)
                                                produtos = produtos.Where(t => t.Favorito == true).ToList();
                                            else
                                                produtos = _listaProdutosOriginal.Where(t => t.Favorito == true).ToList();
                                            break;

                                            #endregion
                                    }
                                }
                                break;
                                #endregion

                            #region "Categorias"
                            // Category names are trimmed on both sides before matching; the join
                            // pairs each product with every filter item of equal name, and Where
                            // keeps only the checked ones.
                            case FiltrosTipo.Categorias:
                                if (produtos != null)
                                    produtos = produtos.Join(item.FiltrosItens, produto => produto.Categoria?.Trim(), categoria => categoria.Nome.Trim(), (produto, categoria) => new { produto, categoria }).Where(b => b.categoria.Checked).Select(b => b.produto).ToList();
                                else
                                    produtos = _listaProdutosOriginal.Join(item.FiltrosItens, produto => produto.Categoria?.Trim(), categoria => categoria.Nome.Trim(), (produto, categoria) => new { produto, categoria }).Where(b => b.categoria.Checked).Select(b => b.produto).ToList();
                                break;
                                #endregion

                            #region "Restrições"
                            // SelectMany yields one row per restriction, so a product with two
                            // checked restrictions appears twice; Distinct later collapses these
                            // duplicates.
                            case FiltrosTipo.Restricao:
                                if (produtos != null)
                                    produtos = produtos
                                        .SelectMany(produto => produto.Restricoes, (produto, produtorestricao) => new { produto, produtorestricao })
                                        .Join(item.FiltrosItens, b => b.produtorestricao.Trim(), restricao => restricao.Nome.Trim(), (b, restricao) => new { b, restricao })
                                        .Where(b => b.restricao.Checked).Select(b => b.b.produto).ToList();
                                else
                                    produtos = _listaProdutosOriginal
                                        .SelectMany(produto => produto.Restricoes, (produto, produtorestricao) => new { produto, produtorestricao })
                                        .Join(item.FiltrosItens, b => b.produtorestricao.Trim(), restricao => restricao.Nome.Trim(), (b, restricao) => new { b, restricao })
                                        .Where(b => b.restricao.Checked).Select(b => b.b.produto).ToList();
                                break;
                            #endregion

                            #region "Buscar por País"
                            // Unlike the other groups, country names are compared without
                            // trimming.
                            case FiltrosTipo.Pais:
                                if (produtos != null)
                                    produtos = produtos.Join(item.FiltrosItens, produto => produto.Pais, pais => pais.Nome, (produto, pais) => new { produto, pais }).Where(b => b.pais.Checked).Select(b => b.produto).ToList();
                                else
                                    produtos = _listaProdutosOriginal.Join(item.FiltrosItens, produto => produto.Pais, pais => pais.Nome, (produto, pais) => new { produto, pais }).Where(b => b.pais.Checked).Select(b => b.produto).ToList();
                                break;
                            #endregion

                            #region "Marcas"    
                            case FiltrosTipo.Marcas:
                                if (produtos != null)
                                    produtos = produtos.Join(item.FiltrosItens, produto => produto.Marca?.Trim(), marcas => marcas.Nome.Trim(), (produto, marcas) => new { produto, marcas }).Where(b => b.marcas.Checked).Select(b => b.produto).ToList();
                                else
                                    produtos = _listaProdutosOriginal.Join(item.FiltrosItens, produto => produto.Marca?.Trim(), marcas => marcas.Nome.Trim(), (produto, marcas) => new { produto, marcas }).Where(b => b.marcas.Checked).Select(b => b.produto).ToList();
                                break;
                                #endregion
                        }
                    }

                    // Sorting alone also counts: with no checked filter but an ordering above
                    // Padrao, the list currently shown is sorted without being refiltered.
                    if (TemFiltro || Global.EcomFiltro.Ordenacao > Ordenacao.Padrao)
                    {
                        if (TemFiltro)
                            ListaProdutos = new ObservableCollection<EcomProduto>(produtos.Distinct());

                        switch (Global.EcomFiltro.Ordenacao)
                        {
                            case Ordenacao.Alfabetica:
                                this.ListaProdutos = new ObservableCollection<EcomProduto>(this.ListaProdutos.OrderBy(r => r.NmProduto).ToList());
                                break;

                            case Ordenacao.MaisVendidos:
                                // Ascending position, so lower CurvaABCPosicao values come first.
                                this.ListaProdutos = new ObservableCollection<EcomProduto>(this.ListaProdutos.OrderBy(r => r.CurvaABCPosicao).ToList());
                                break;

                            case Ordenacao.MenorPreco:
                                // Sorts by the promotional price when the product is on promotion,
                                // otherwise by the regular price, both with the factor applied.
                                ListaProdutos = new ObservableCollection<EcomProduto>(ListaProdutos.OrderBy(r => r.InPromocao ? r.PrecoPromocaoComFator : r.PrecoComFator).ToList());
                                break;

                            case Ordenacao.MaiorPreco:
                                ListaProdutos = new ObservableCollection<EcomProduto>(ListaProdutos.OrderByDescending(r => r.InPromocao ? r.PrecoPromocaoComFator : r.PrecoComFator).ToList());
                                break;
                        }
                    }
                    else
                        LimparFiltros();
                }
                else
                {
                    LimparFiltros();
                }
            }
            catch (System.Exception ex)
            {
                // On any error the filters are dropped and the full list is shown again before the
                // message appears.
                LimparFiltros();
                await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
