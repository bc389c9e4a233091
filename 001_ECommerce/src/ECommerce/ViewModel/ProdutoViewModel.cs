/*
 * Drives a product listing screen in the shop app. It loads offers, searches by typed or scanned
 * text, and loads products by subcategory. It filters and sorts those results on the device, and
 * it changes cart quantities and favourites through Api.Ecommerce. Every loader replaces
 * _listaProdutosOriginal with the API result and copies it into ListaProdutosFiltrada, which the
 * view binds to; filtering and clearing always rebuild the shown list from that original.
 * Global.EcomFiltro carries filter and search state shared with the Filtros page. MessagingCenter
 * messages tie this model to that page and to cart updates from any ViewModelBase.
 */
using eCommerce.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace eCommerce.ViewModel
{
    public class ProdutoViewModel : ViewModelBase
    {
        /// <summary>
        /// Each command is created in the constructor and wraps one private method below;
        /// parameterised commands receive the tapped product or the subcategory code from the view.
        /// </summary>
        public ICommand SearchBarPesquisarProdutoCommand { get; set; }
        public ICommand AbrirMicrofoneCommand { get; set; }
        public ICommand ScanearCommand { get; set; }
        public ICommand MostrarFiltrosCommand { get; set; }
        public ICommand LoadCommand { get; set; }
        public ICommand ClicouSubSecaoCommand { get; set; }
        public ICommand AdicionarProdutosCommand { get; set; }
        public ICommand RemoverProdutosCommand { get; set; }
        public ICommand FavoritarCommand { get; set; }
        public ICommand DetalhesDoProdutoCommand { get; set; }

        private string _searchBarText;
        /// <summary>
        /// The getter prefers Global.EcomFiltro.Produto over the backing field, so text stored in
        /// the shared filter shows in the search bar. The setter creates the shared filter on first
        /// use and mirrors every value into it. Once some code sets Global.EcomFiltro to null, the
        /// getter falls back to _searchBarText.
        /// </summary>
        public string SearchBarText
        {
            get
            {
                if (Global.EcomFiltro?.Produto != null)
                {
                    return Global.EcomFiltro.Produto;
                }
                return _searchBarText;
            }
            set
            {
                _searchBarText = value;
                if (Global.EcomFiltro == null)
                {
                    Global.EcomFiltro = new Model.EcomFiltro();
                }
                Global.EcomFiltro.Produto = value;

                Notify(nameof(SearchBarText));
            }
        }

        private bool _isBusy;
        /// <summary>
        /// Besides driving a spinner, this flag is the reentrancy guard: each loader, filter and
        /// cart method returns at once while it is true, so a second tap during a pending call is
        /// dropped, not queued.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                Notify(nameof(IsBusy));
            }
        }     

        private bool _temFiltro;
        /// <summary>
        /// Set true by FiltrarLista only when at least one filter type has a checked item; every
        /// loader and LimparFiltros set it back to false.
        /// </summary>
        public bool TemFiltro
        {
            get { return _temFiltro; }
            set
            {
                _temFiltro = value;
                Notify(nameof(TemFiltro));
            }
        }

        private bool _naoAchouProduto;
        /// <summary>
        /// Recomputed from the shown list after each search, subcategory load and filter pass, so
        /// the view can show a "not found" state.
        /// </summary>
        public bool NaoAchouProduto
        {
            get { return _naoAchouProduto; }
            set
            {
                _naoAchouProduto = value;
                Notify(nameof(NaoAchouProduto));
            }
        }

        /// <summary>
        /// True only after ExecuteLoadCommand returns at least one priced offer; subcategory and
        /// text searches set it to false.
        /// </summary>
        private bool _exibirMensagemOfertas;
        public bool ExibirMensagemOfertas
        {
            get { return _exibirMensagemOfertas; }
            set
            {
                _exibirMensagemOfertas = value;
                Notify(nameof(ExibirMensagemOfertas));
            }
        }

        private ObservableCollection<Model.Categoria> _listaCategorias;
        public ObservableCollection<Model.Categoria> ListaCategorias
        {
            get { return _listaCategorias; }
            set
            {
                _listaCategorias = value;
                Notify(nameof(ListaCategorias));
            }
        }

        private ObservableCollection<Model.EcomProduto> _listaProdutosFiltrada;
        /// <summary>
        /// Most paths replace this collection wholesale, and the setter's Notify is what rebinds
        /// the view. Cart and favourite actions instead reassign a single slot by index.
        /// </summary>
        public ObservableCollection<Model.EcomProduto> ListaProdutosFiltrada
        {
            get { return _listaProdutosFiltrada; }
            set
            {
                _listaProdutosFiltrada = value;
                Notify(nameof(ListaProdutosFiltrada));
            }
        }

        /// <summary>
        /// These two fields remember where the current list came from, so an AtualizarCarrinho
        /// message with no product code can rerun that load. Each search empties or zeroes the
        /// other field, so at most one of them is set.
        /// </summary>
        private string _textoPesquisado = string.Empty;
        /// <summary>
        /// Unfiltered result of the last load; every filter pass and LimparFiltros start from it.
        /// </summary>
        private IList<Model.EcomProduto> _listaProdutosOriginal;
        private readonly bool _IsConvidado;
        /// <summary>
        /// One unit per tap. QtCarrinho moves by this times Fracionamento when Fracionamento is not
        /// zero: with Fracionamento 3, one tap moves QtCarrinho by 3.
        /// </summary>
        private const int QtdAddOrRemove = 1;
        private int _cdEcomSubCategoria;

        /// <summary>
        /// isConvidado marks guest use. Guests are sent to VerificarAcessoUsuarioConvidado instead
        /// of changing the cart or favourites. The subscriptions below are registered with this
        /// instance as subscriber.
        /// </summary>
        public ProdutoViewModel(bool isConvidado)
        {
            _IsConvidado = isConvidado;
            ListaCategorias = new ObservableCollection<Model.Categoria>();
            ListaProdutosFiltrada = new ObservableCollection<Model.EcomProduto>();
            _listaProdutosOriginal = new List<Model.EcomProduto>();

            SearchBarPesquisarProdutoCommand = new Command(() => SearchBarPesquisarProduto());
            AbrirMicrofoneCommand = new Command(async () => await AbrirMicrofone());
            ScanearCommand = new Command(async () => await Scanear());
            MostrarFiltrosCommand = new Command(async () => await MostrarFiltros());
            ClicouSubSecaoCommand = new Command<int>(async (cdEcomSubCategoria) => await BuscarProdutosPorSecao(cdEcomSubCategoria));
            LoadCommand = new Command(async () => await ExecuteLoadCommand());
            AdicionarProdutosCommand = new Command<Model.EcomProduto>(async (produto) => await AdicionarProdutos(produto));
            RemoverProdutosCommand = new Command<Model.EcomProduto>(async (produto) => await RemoverProdutos(produto));
            FavoritarCommand = new Command<Model.EcomProduto>(async (produto) => await Favoritar(produto));
            DetalhesDoProdutoCommand = new Command<Model.EcomProduto>(async (produto) => await DetalhesDoProduto(produto));

            // Filtros pages are created with a tag, and only the "Produto" tag passed in
            // MostrarFiltros is handled here.
            MessagingCenter.Subscribe<Filtros, string>(this, "Filtrar", (sender, args) =>
            {
                if (args == "Produto")
                {
                    FiltrarLista();
                }                
            });

            MessagingCenter.Subscribe<Filtros, string>(this, "LimparFiltro", (sender, args) =>
            {
                if (args == "Produto")
                {
                    LimparFiltros();
                    // LimparFiltros does not touch this flag, so it is recomputed here after the
                    // full list is restored.
                    NaoAchouProduto = ListaProdutosFiltrada.Count() == 0;
                }
            });

            // Cart changes from any ViewModelBase, this one included, arrive here. For a positive
            // product code, the quantity is copied into the matching loaded product. A code of
            // zero or less reloads the whole current list from its source.
            MessagingCenter.Subscribe<ViewModelBase, Model.EcomProduto>(this, "AtualizarCarrinho", async (sender, produto) =>
            {
                // When the list is null, the null-conditional comparison is false; when nothing is
                // loaded, there is nothing to update.
                if (_listaProdutosOriginal?.Count() > 0)
                {
                    if (produto.CdProduto > 0)
                    {
                        var prod = _listaProdutosOriginal.FirstOrDefault(p => p.CdProduto == produto.CdProduto);
                        if (prod != null)
                        {
                            prod.QtPedido = produto.QtPedido;
                            prod.QtCarrinho = produto.QtPedido;
                            // Writing the product back to its own index keeps both lists pointing
                            // at the updated object. In the ObservableCollection, it raises a
                            // Replace so the bound cell redraws.
                            _listaProdutosOriginal[_listaProdutosOriginal.IndexOf(prod)] = prod;

                            var item = ListaProdutosFiltrada.FirstOrDefault(p => p.CdProduto == prod.CdProduto);
                            if (item != null)
                            {
                                ListaProdutosFiltrada[ListaProdutosFiltrada.IndexOf(item)] = prod;
                            }
                        }
                    }
                    else
                    {
                        // Subcategory takes precedence. The two are not both set, because each
                        // search resets the other field.
                        if(_cdEcomSubCategoria > 0)
                        {
                            await BuscarProdutosPorSecao(_cdEcomSubCategoria);
                        }
                        else if (!string.IsNullOrEmpty(_textoPesquisado))
                        {
                            await PesquisarProduto(_textoPesquisado);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Dropping Global.EcomFiltro also drops the mirrored search text. The restored list holds
        /// every original product, without the Preco &gt; 0 condition ExecuteLoadCommand applies.
        /// </summary>
        private void LimparFiltros()
        {
            Global.EcomFiltro = null;
            TemFiltro = false;
            ListaProdutosFiltrada = new ObservableCollection<Model.EcomProduto>(_listaProdutosOriginal);
        }

        /// <summary>
        /// This is async void because it runs from a MessagingCenter callback; all errors are
        /// caught inside. Each filter type that has checked items narrows the running result, so
        /// types combine as AND. In Categorias, Restricao, Pais and Marca, the join keeps products
        /// matching any checked item (OR). Listas items narrow one after another (AND). Example:
        /// categories A and B checked with brand X keeps products in A or B that are also brand X.
        /// </summary>
        private async void FiltrarLista()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            try
            {
                TemFiltro = false;
                // A null filter or null type list makes the comparison false and goes to the else
                // branch, which clears filters.
                if (Global.EcomFiltro?.Tipos?.Count() > 0)
                {
                    // Null means no type has narrowed the list yet. Each branch then starts from
                    // the original list, otherwise from the result so far.
                    List<Model.EcomProduto> listaProdutos = null;
                    foreach (var tipo in Global.EcomFiltro.Tipos)
                    {
                        // Types with nothing checked are skipped and do not narrow the list.
                        if (tipo.FiltrosItens.Count(m => m.Checked) > 0)
                        {
                            TemFiltro = true;
                            switch (tipo.Codigo)
                            {
                                case Model.FiltrosTipo.Listas:
                                    foreach (var item in tipo.FiltrosItens.Where(m => m.Checked))
                                    {
                                        switch (item.Codigo)
                                        {
                                            case Model.FiltrosTipoItens.MinhasCompras:
                                                if (listaProdutos != null)
                                                    listaProdutos = listaProdutos.Where(t => t.Comprado).ToList();
                                                else
                                                    listaProdutos = _listaProdutosOriginal.Where(t => t.Comprado).ToList();
                                                break;
                                            case Model.FiltrosTipoItens.Promocao:
                                                if (listaProdutos != null)
                                                    listaProdutos = listaProdutos.Where(t => t.InPromocao).ToList();
                                                else
                                                    listaProdutos = _listaProdutosOriginal.Where(t => t.InPromocao).ToList();
                                                break;
                                            case Model.FiltrosTipoItens.MeusFavoritos:
                                                if (listaProdutos != null)
                                                    listaProdutos = listaProdutos.Where(t => t.Favorito).ToList();
                                                else
                                                    listaProdutos = _listaProdutosOriginal.Where(t => t.Favorito).ToList();
                                                break;
                                        }
                                    }
                                    break;
                                case Model.FiltrosTipo.Categorias:
                                    if (listaProdutos != null)
                                    {
                                        // The join compares trimmed names and emits one pair per
                                        // matching item, and the Where keeps only checked items. A
                                        // product with a null Categoria has a null key and matches
                                        // no item.
                                        listaProdutos = listaProdutos.Join(tipo.FiltrosItens, produto => produto.Categoria?.Trim(), categoria => categoria.Nome.Trim(),
                                            (produto, categoria) => new { produto, categoria })
                                            .Where(b => b.categoria.Checked)
                                            .Select(b => b.produto).ToList();
                                    }
                                    else
                                    {
                                        listaProdutos = _listaProdutosOriginal.Join(tipo.FiltrosItens, produto => produto.Categoria?.Trim(), categoria => categoria.Nome.Trim(),
                                            (produto, categoria) => new { produto, categoria })
                                            .Where(b => b.categoria.Checked)
                                            .Select(b => b.produto).ToList();
                                    }
                                    break;
                                case Model.FiltrosTipo.Restricao:
                                    if (listaProdutos != null)
                                    {
                                        // SelectMany yields one pair per restriction, so a product
                                        // with two checked restrictions appears twice; Distinct
                                        // below removes the repeat. A null Restricoes or Nome
                                        // throws, and the catch clears all filters.
                                        listaProdutos = listaProdutos.SelectMany(produto => produto.Restricoes, (produto, produtorestricao) => new { produto, produtorestricao })
                                            .Join(tipo.FiltrosItens, b => b.produtorestricao.Trim(), restricao => restricao.Nome.Trim(),
                                            (b, restricao) => new { b, restricao })
                                            .Where(b => b.restricao.Checked)
                                            .Select(b => b.b.produto).ToList();
                                    }
                                    else
                                    {
                                        listaProdutos = _listaProdutosOriginal.SelectMany(produto => produto.Restricoes, (produto, produtorestricao) => new { produto, produtorestricao })
                                            .Join(tipo.FiltrosItens, b => b.produtorestricao.Trim(), restricao => restricao.Nome.Trim(),
                                            (b, restricao) => new { b, restricao })
                                            .Where(b => b.restricao.Checked)
                                            .Select(b => b.b.produto).ToList();
                                    }
                                    break;
                                case Model.FiltrosTipo.Pais:
                                    if (listaProdutos != null)
                                    {
                                        // Country names are compared as they are, without Trim,
                                        // unlike the other joins.
                                        listaProdutos = listaProdutos.Join(tipo.FiltrosItens, produto => produto.Pais, pais => pais.Nome,
                                            (produto, pais) => new { produto, pais }).Where(b => b.pais.Checked).Select(b => b.produto).ToList();
                                    }
                                    else
                                    {
                                        listaProdutos = _listaProdutosOriginal.Join(tipo.FiltrosItens, produto => produto.Pais, pais => pais.Nome,
                                            (produto, pais) => new { produto, pais }).Where(b => b.pais.Checked).Select(b => b.produto).ToList();
                                    }
                                    break;                                    
                                case Model.FiltrosTipo.Marca:
                                    if (listaProdutos != null)
                                    {
                                        listaProdutos = listaProdutos.Join(tipo.FiltrosItens, produto => produto.Marca?.Trim(), marcas => marcas.Nome.Trim(),
                                            (produto, marcas) => new { produto, marcas }).Where(b => b.marcas.Checked).Select(b => b.produto).ToList();
                                    }
                                    else
                                    {
                                        listaProdutos = _listaProdutosOriginal.Join(tipo.FiltrosItens, produto => produto.Marca?.Trim(), marcas => marcas.Nome.Trim(),
                                            (produto, marcas) => new { produto, marcas }).Where(b => b.marcas.Checked).Select(b => b.produto).ToList();
                                    }
                                    break;
                              }
                        }                  
                    }
                    
                    // An ordering above ApenasFiltros sorts even when nothing is checked. In that
                    // case it sorts whatever list is currently shown. Otherwise, with no checked
                    // filter and no ordering, filters are cleared.
                    if (TemFiltro || Global.EcomFiltro.Ordenacao > Model.Ordenacao.ApenasFiltros)
                    {
                        if (TemFiltro)
                            ListaProdutosFiltrada = new ObservableCollection<Model.EcomProduto>(listaProdutos.Distinct());

                        switch (Global.EcomFiltro.Ordenacao)
                        {
                            case Model.Ordenacao.Alfabetica:
                                ListaProdutosFiltrada = new ObservableCollection<Model.EcomProduto>(ListaProdutosFiltrada.OrderBy(r => r.NmProduto).ToList());
                                break;
                            case Model.Ordenacao.ClassificacaoABC:
                                ListaProdutosFiltrada = new ObservableCollection<Model.EcomProduto>(ListaProdutosFiltrada.OrderBy(r => r.CurvaABCPosicao).ToList());
                                break;
                            case Model.Ordenacao.MenorPreco:
                                // The sort key is the promotional factor price for products on
                                // promotion, otherwise the regular factor price; MaiorPreco uses
                                // the same key descending.
                                ListaProdutosFiltrada = new ObservableCollection<Model.EcomProduto>(ListaProdutosFiltrada.OrderBy(r => r.InPromocao ? r.PrecoPromocaoComFator : r.PrecoComFator).ToList());
                                break;
                            case Model.Ordenacao.MaiorPreco:
                                ListaProdutosFiltrada = new ObservableCollection<Model.EcomProduto>(ListaProdutosFiltrada.OrderByDescending(r => r.InPromocao ? r.PrecoPromocaoComFator : r.PrecoComFator).ToList());
                                break;
                        }
                    }
                    else
                    {
                        LimparFiltros();
                    }
                }
                else
                {
                    LimparFiltros();
                }
            }
            catch (Exception e)
            {
                // Any error in a filter pass restores the unfiltered list before the message is
                // shown.
                LimparFiltros();
                await Global.MessageService.ShowMessageAsync(e.Message, "Erro");
            }
            finally
            {
                IsBusy = false;
                // Runs after every path inside the try, including the early clears, but not after
                // the IsBusy early return, which exits before the try.
                NaoAchouProduto = ListaProdutosFiltrada.Count() == 0;
            }
        }

        private async Task DetalhesDoProduto(Model.EcomProduto produto)
        {
            // The guest flag is passed on to the detail screen.
            await Global.NavigationService.NavigateToProdutoDetalhe(produto, _IsConvidado);    
        }

        /// <summary>
        /// Products with QtdInteira of zero are ignored, as are products that disallow add/remove.
        /// QtdInteira drops by one before any API call. Example: from 1 to 0,
        /// RemoverProdutoPutAsync is called and both quantities are zeroed. From 3 with
        /// Fracionamento 2, AlterarProdutoPutAsync gets QtdInteira 2, and QtCarrinho then drops by
        /// 2.
        /// </summary>
        private async Task RemoverProdutos(Model.EcomProduto produto)
        {
            if (_IsConvidado)
            {
                VerificarAcessoUsuarioConvidado();
            }
            else
            {       
                if (IsBusy)
                {
                    return;
                }

                if (!produto.inPermiteAdicionarRemoverProduto)
                {
                    return;
                }

                IsBusy = true;

                try
                {
                    if (produto.QtdInteira > 0)
                    {
                        produto.QtdInteira = produto.QtdInteira - QtdAddOrRemove;

                        if (produto.QtdInteira <= 0)
                        {
                            await Api.Ecommerce.RemoverProdutoPutAsync(produto.CdProduto);
                            produto.QtdInteira = 0;
                            produto.QtCarrinho = 0;
                        }
                        else
                        {
                            await Api.Ecommerce.AlterarProdutoPutAsync(produto);

                            if (produto.Fracionamento == 0)
                                produto.QtCarrinho -= QtdAddOrRemove;
                            else
                                produto.QtCarrinho -= QtdAddOrRemove * produto.Fracionamento;

                        }
                        // Reassigning the same object to its own slot raises a Replace so the cell
                        // redraws.
                        ListaProdutosFiltrada[ListaProdutosFiltrada.IndexOf(produto)] = produto;
                        // Every AtualizarCarrinho subscriber receives the changed product, this
                        // instance's own handler included.
                        MessagingCenter.Send<ViewModelBase, Model.EcomProduto>(this, "AtualizarCarrinho", produto);
                    }
                }
                catch (Exception ex)
                {
                    // On failure, QtPedido is set back from QtCarrinho, which this path has not
                    // yet changed when an API call throws.
                    produto.QtPedido = produto.QtCarrinho;
                    await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// Adding needs a logged-in user and a delivery address; without an address, the user is
        /// sent to address selection and nothing is added.
        /// </summary>
        private async Task AdicionarProdutos(Model.EcomProduto produto)
        {
            if (_IsConvidado)
            {
                VerificarAcessoUsuarioConvidado();
            }
            else if (Global.EcomEndereco == null)
            {
                await Global.NavigationService.NavigateToSelecaoEndereco(_IsConvidado);
            }
            else
            {
                if (IsBusy)
                {
                    return;
                }

                if (!produto.inPermiteAdicionarRemoverProduto)
                {
                    return;
                }

                // The limits apply to the quantity after the tap. With QtdInteira 99, qtd is 100
                // and the 99 cap message shows. With QtDisponivelInteiro 5 and QtdInteira 5, qtd
                // is 6 and "Quantidade disponível: 5" shows.
                int qtd = produto.QtdInteira + QtdAddOrRemove;

                if (qtd > 99)
                {
                    await Global.MessageService.ShowMessageAsync("Quantidade do item pedido não pode ultrapassar 99.", "Erro");
                }
                else if (qtd > produto.QtDisponivelInteiro)
                {
                    await Global.MessageService.ShowMessageAsync($"Quantidade disponível: {produto.QtDisponivelInteiro}", "Ops!");
                }
                else
                {
                    IsBusy = true;

                    try
                    {
                        // The product is posted with QtdInteira equal to one step, not the new
                        // total. On success, QtdInteira stays at that value.
                        produto.QtdInteira = QtdAddOrRemove;
                        await Api.Ecommerce.EnviarProdutoPostAsync(produto, Global.EcomEndereco.CdFilialEcom);

                        if (produto.Fracionamento == 0)
                            produto.QtCarrinho += QtdAddOrRemove;
                        else
                            produto.QtCarrinho += QtdAddOrRemove * produto.Fracionamento;

                        // QtPedido mirrors the new QtCarrinho, so the AtualizarCarrinho handler,
                        // which copies QtPedido into QtCarrinho, writes the same value back.
                        produto.QtPedido = produto.QtCarrinho;

                        ListaProdutosFiltrada[ListaProdutosFiltrada.IndexOf(produto)] = produto;
                        MessagingCenter.Send<ViewModelBase, Model.EcomProduto>(this, "AtualizarCarrinho", produto);
                    }
                    catch (Exception ex)
                    {
                        // qtd minus one step is the QtdInteira the product had before the tap.
                        produto.QtdInteira = qtd - QtdAddOrRemove;
                        await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
                    }
                    finally
                    {
                        IsBusy = false;
                    }
                }
            }
        }

        /// <summary>
        /// The new Favorito value is the boolean the API returns, not a local flip, so the flag
        /// follows the server's answer.
        /// </summary>
        private async Task Favoritar(Model.EcomProduto produto)
        {
            if (_IsConvidado)
            {
                VerificarAcessoUsuarioConvidado();
            }
            else
            {
                if (IsBusy)
                {
                    return;
                }

                IsBusy = true;

                try
                {
                    if (produto.Favorito)
                    {
                        produto.Favorito = await Api.Ecommerce.ExcluirFavoritoDeleteAsync(Global.CdEmpresa, produto.CdProduto);
                    }
                    else
                    {
                        produto.Favorito = await Api.Ecommerce.IncluirFavoritoPostAsync(Global.CdEmpresa, produto.CdProduto);
                    }

                    ListaProdutosFiltrada[ListaProdutosFiltrada.IndexOf(produto)] = produto;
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

        /// <summary>
        /// LimparFiltros runs before the busy check, so even a dropped load resets filters and
        /// restores the original list.
        /// </summary>
        private async Task ExecuteLoadCommand()
        {
            LimparFiltros();
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;
                // Categories are fetched only while the collection is empty, so once per instance
                // unless a fetch fails.
                if (ListaCategorias.Count() == 0)
                {
                    var listaCategorias = await Api.Categorias.ListaCategoriasGetAsync(Global.CdEmpresa);
                    ListaCategorias = new ObservableCollection<Model.Categoria>(listaCategorias);
                }
                // Without a delivery address, branch code 0 is sent.
                _listaProdutosOriginal = await Api.Ecommerce.ListaOfertasDaTVGetAsync(Global.CdEmpresa, Global.EcomEndereco?.CdFilialEcom ?? 0);
                // TrataProdutosEntregaExpressa receives a new list holding the same product
                // objects.
                Global.TrataProdutosEntregaExpressa(_listaProdutosOriginal.ToList(), false);
                // Only offers with a positive price are shown, while the original list keeps all
                // of them for filters.
                ListaProdutosFiltrada = new ObservableCollection<Model.EcomProduto>(_listaProdutosOriginal.Where(x=> x.Preco > 0));
                ExibirMensagemOfertas = ListaProdutosFiltrada.Count() > 0;
            }
            catch (Exception e)
            {
                await Global.MessageService.ShowMessageAsync(e.Message, "Erro");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Subcategory loads replace any search: the search text and shared filter are cleared, and
        /// the code is remembered for reloads triggered by AtualizarCarrinho.
        /// </summary>
        private async Task BuscarProdutosPorSecao(int cdEcomSubCategoria)
        {
            if (IsBusy)
            {
                return;
            }
            
            IsBusy = true;

            try
            {
                ExibirMensagemOfertas = false;
                _cdEcomSubCategoria = cdEcomSubCategoria;
                TemFiltro = false;
                // This setter recreates Global.EcomFiltro, so the null assignment must come after
                // it; swapping the two lines would leave an empty filter behind.
                SearchBarText = string.Empty;
                _textoPesquisado = string.Empty;
                Global.EcomFiltro = null;
                // Both lists are emptied before the await, so the screen is blank while loading;
                // if the call throws, they stay empty.
                _listaProdutosOriginal.Clear();
                ListaProdutosFiltrada.Clear();                
                _listaProdutosOriginal = await Api.Categorias.ListaProdutoSubCategoriasGetAsync(Global.CdEmpresa, Global.EcomEndereco?.CdFilialEcom ?? 0, _cdEcomSubCategoria);
                Global.TrataProdutosEntregaExpressa(_listaProdutosOriginal.ToList(), false);
                ListaProdutosFiltrada = new ObservableCollection<Model.EcomProduto>(_listaProdutosOriginal);
                NaoAchouProduto = ListaProdutosFiltrada.Count() == 0;
            }
            catch (Exception e)
            {
                await Global.MessageService.ShowMessageAsync(e.Message, "Erro");                
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// This is async void because it runs from a Command. Text shorter than three characters is
        /// ignored: "ar" does nothing, "arr" searches. The null check guards the Length read.
        /// </summary>
        private async void SearchBarPesquisarProduto()
        {
            if (!string.IsNullOrEmpty(SearchBarText) && SearchBarText.Length > 2)
            {
                await PesquisarProduto(SearchBarText);
            }
        }

        /// <summary>
        /// Mirrors BuscarProdutosPorSecao, but zeroes the subcategory and records the text for
        /// reloads. The request filter carries only Produto, so checked filters are not sent. After
        /// Global.EcomFiltro is nulled, the search bar shows _searchBarText.
        /// </summary>
        private async Task PesquisarProduto(string searchBarText)
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            try
            {
                ExibirMensagemOfertas = false;
                _cdEcomSubCategoria = 0;
                _textoPesquisado = searchBarText;
                TemFiltro = false;
                Global.EcomFiltro = null;
                _listaProdutosOriginal.Clear();
                ListaProdutosFiltrada.Clear();
                var filtro = new Model.EcomFiltro
                {
                    Produto = searchBarText
                };
                _listaProdutosOriginal = await Api.Ecommerce.ListaProdutosGetAsync(Global.CdEmpresa, Global.EcomEndereco?.CdFilialEcom ?? 0, filtro);
                Global.TrataProdutosEntregaExpressa(_listaProdutosOriginal.ToList(), false);
                ListaProdutosFiltrada = new ObservableCollection<Model.EcomProduto>(_listaProdutosOriginal);
                NaoAchouProduto = ListaProdutosFiltrada.Count() == 0;
            }
            catch (Exception e)
            {
                await Global.MessageService.ShowMessageAsync(e.Message, "Erro");
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task AbrirMicrofone()
        {
            await Global.MessageService.ShowMessageAsync("AbrirMicrofone", "AbrirMicrofone");
        }

        private async Task Scanear()
        {
            try
            {
                // The scanned value goes through SearchBarText, so it appears in the search bar
                // and in the shared filter.
                SearchBarText = await ScanearCodigoDeBarras();
                // Any non-empty scan is searched, without the three-character minimum of typed
                // searches.
                if (!string.IsNullOrEmpty(SearchBarText))
                {
                    await PesquisarProduto(SearchBarText);
                }
            }
            catch(Exception e)
            {
                // Scanner errors use the "Scanner" title. PesquisarProduto handles its own errors
                // and does not throw here.
                await Global.MessageService.ShowMessageAsync(e.Message, "Scanner");
            }
        }

        private async Task MostrarFiltros()
        {
            // The Filtros page gets a copy of the unfiltered list and the "Produto" tag, which the
            // Filtrar and LimparFiltro handlers check.
            var listaProdutos = _listaProdutosOriginal.ToList();
            var filtros = new Filtros(listaProdutos, "Produto");
            // The page is pushed on the navigation stack of Application.Current.MainPage.
            await Application.Current.MainPage.Navigation.PushAsync(filtros);
        }   
    }
}
