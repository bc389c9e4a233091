/*
 * Drives a page of promotional products: it loads the promotion list for the selected delivery
 * address, keeps an unfiltered copy and a displayed collection, and lets the user change cart
 * quantities, toggle favorites, open details, and filter or sort. The commands built in the
 * constructor route to private async methods. The add, remove, favorite, load and filter
 * operations check and set a shared IsBusy flag so they do not overlap. MessagingCenter links this
 * view model to the filter page through "Filtrar" and "LimparFiltro" messages tagged "Ofertas". It
 * links to other view models through "AtualizarCarrinho", which keeps cart quantities in step.
 * Filtering always starts again from the unfiltered copy, which only a reload replaces.
 */
using Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Util;
using Xamarin.Forms;

namespace eCommerce.ViewModel
{
    public class OfertasViewModel : ViewModelBase
    {
        /// <summary>
        /// _isBusy backs IsBusy, the re-entry guard; _temFiltro records whether the last filter
        /// pass found a filter type with any checked item.
        /// </summary>
        bool _isBusy, _temFiltro;
        /// <summary>
        /// Fixed at construction; when true, the cart and favorite actions call
        /// VerificarAcessoUsuarioConvidado instead of the server, and the flag is passed along to
        /// navigation.
        /// </summary>
        readonly bool _IsConvidado;
        /// <summary>
        /// Step for each add or remove tap; the cart quantity moves by this amount times
        /// Fracionamento when Fracionamento is non-zero.
        /// </summary>
        const int QtdAddOrRemove = 1;
        /// <summary>
        /// Collection bound for display; load, filter and sort replace it wholesale, while cart and
        /// favorite changes swap single items in place by index.
        /// </summary>
        ObservableCollection<EcomProduto> _listaProdutos;
        /// <summary>
        /// Full result of the last load; filters read from it without changing it, so clearing a
        /// filter can restore it.
        /// </summary>
        IList<EcomProduto> _listaProdutosOriginal;
        public ICommand LoadCommand { get; set; }
        public ICommand AdicionarProdutosCommand { get; set; }
        public ICommand RemoverProdutosCommand { get; set; }
        public ICommand FavoritarCommand { get; set; }
        public ICommand DetalhesDoProdutoCommand { get; set; }
        public ICommand MostrarFiltrosCommand { get; set; }
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                Notify("IsBusy");
            }
        }
        /// <summary>
        /// True after FiltrarLista finds at least one filter type with a checked item;
        /// LimparFiltros sets it back to false.
        /// </summary>
        public bool TemFiltro
        {
            get => _temFiltro;
            set
            {
                _temFiltro = value;
                Notify("TemFiltro");
            }
        }
        public ObservableCollection<EcomProduto> ListaProdutos
        {
            get => _listaProdutos;
            set
            {
                _listaProdutos = value;
                Notify("ListaProdutos");
            }
        }
        /// <summary>
        /// Starts with empty collections so that bindings and LimparFiltros work before the first
        /// load; the subscriptions registered here use this instance as subscriber.
        /// </summary>
        public OfertasViewModel(bool isConvidado)
        {
            _IsConvidado = isConvidado;
            ListaProdutos = new ObservableCollection<EcomProduto>();
            _listaProdutosOriginal = new List<EcomProduto>();
            LoadCommand = new Command(async () => await ExecuteLoadCommand());
            AdicionarProdutosCommand = new Command<EcomProduto>(async produto => await AdicionarProdutos(produto));
            RemoverProdutosCommand = new Command<EcomProduto>(async produto => await RemoverProdutos(produto));
            FavoritarCommand = new Command<EcomProduto>(async produto => await Favoritar(produto));
            DetalhesDoProdutoCommand = new Command<EcomProduto>(async produto => await DetalhesDoProduto(produto));
            MostrarFiltrosCommand = new Command(async () => await MostrarFiltros());
            // The string argument names the requesting list; only "Ofertas", the tag
            // MostrarFiltros hands to the filter page, is acted on here.
            MessagingCenter.Subscribe<Views.Filtros, string>(this, "Filtrar", (sender, args) =>
            {
                if (args == "Ofertas")
                    FiltrarLista();
            });
            MessagingCenter.Subscribe<Views.Filtros, string>(this, "LimparFiltro", (sender, args) =>
            {
                if (args == "Ofertas")
                    LimparFiltros();
            });
            // Reacts to cart changes announced by any ViewModelBase sender, and does nothing while
            // no products are loaded; a positive product code patches only that product.
            MessagingCenter.Subscribe<ViewModelBase, EcomProduto>(this, "AtualizarCarrinho", async (sender, produto) =>
            {
                if (_listaProdutosOriginal?.Count() > 0)
                {
                    if (produto.CdProduto > 0)
                    {
                        var prod = _listaProdutosOriginal.FirstOrDefault(p => p.CdProduto == produto.CdProduto);
                        if (prod != null)
                        {
                            // Both quantities take the sent QtPedido, so the loaded entry matches
                            // the cart; a message with QtPedido 3 sets QtPedido and QtCarrinho to
                            // 3.
                            prod.QtPedido = produto.QtPedido;
                            prod.QtCarrinho = produto.QtPedido;
                            _listaProdutosOriginal[_listaProdutosOriginal.IndexOf(prod)] = prod;
                            // The displayed entry is replaced by index rather than edited, so the
                            // ObservableCollection raises a replace notification and the row is
                            // redrawn; the step is skipped when a filter has hidden the product.
                            var item = ListaProdutos.FirstOrDefault(p => p.CdProduto == prod.CdProduto);
                            if (item != null)
                                ListaProdutos[ListaProdutos.IndexOf(item)] = prod;
                        }
                    }
                    else
                    {
                        // A non-positive code gives no single product to patch, so the whole list
                        // is fetched again, which also clears any active filter.
                        await ExecuteLoadCommand();
                    }
                }
            });
        }
        async Task DetalhesDoProduto(EcomProduto produto)
        {
            await Global.NavigationService.NavigateToProdutoDetalhe(produto, _IsConvidado);
        }
        /// <summary>
        /// Removes one unit of a product from the cart; nothing is sent when QtdInteira is already
        /// zero. QtdInteira 1 becomes 0, so the item is removed on the server and both counts are
        /// zeroed. QtdInteira 3 becomes 2, the new quantity is sent, and QtCarrinho drops by 1, or
        /// by Fracionamento (say 6) when that is set.
        /// </summary>
        async Task RemoverProdutos(EcomProduto produto)
        {
            if (_IsConvidado)
                VerificarAcessoUsuarioConvidado();
            else
            {
                if (IsBusy) return;
                IsBusy = true;
                try
                {
                    if (produto.QtdInteira > 0)
                    {
                        produto.QtdInteira -= QtdAddOrRemove;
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
                            {
                                produto.QtCarrinho -= QtdAddOrRemove;
                            }
                            else
                            {
                                produto.QtCarrinho -= QtdAddOrRemove * produto.Fracionamento;
                            }
                        }
                        // Replacing the item at its own index raises a replace notification so the
                        // row redraws; the message then lets other view models sync their copies.
                        ListaProdutos[ListaProdutos.IndexOf(produto)] = produto;
                        MessagingCenter.Send<ViewModelBase, EcomProduto>(this, "AtualizarCarrinho", produto);
                    }
                }
                catch (Exception e)
                {
                    // On failure QtPedido falls back to QtCarrinho, which is still unchanged when
                    // the exception came from the server call, because QtCarrinho is only adjusted
                    // after those calls return.
                    produto.QtPedido = produto.QtCarrinho;
                    await Global.MessageService.ShowMessageAsync(e.Message, "Erro");
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }
        /// <summary>
        /// Adds one unit to the cart. The limit checks run before IsBusy is set, so a refused tap
        /// only shows a message. QtdInteira 99 gives qtd 100, which is over the cap of 99.
        /// QtdInteira 4 with QtDisponivelInteiro 4 gives qtd 5 and shows the available amount
        /// instead.
        /// </summary>
        async Task AdicionarProdutos(EcomProduto produto)
        {
            if (_IsConvidado)
                VerificarAcessoUsuarioConvidado();
            else
            {
                if (IsBusy) return;
                var qtd = produto.QtdInteira + QtdAddOrRemove;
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
                        // The product is posted with QtdInteira equal to the step of one, together
                        // with the branch code of the selected delivery address.
                        produto.QtdInteira = QtdAddOrRemove;
                        await Api.Ecommerce.EnviarProdutoPostAsync(produto, Global.EcomEndereco.CdFilialEcom);
                        // Fracionamento 0 adds 1 to QtCarrinho; Fracionamento 12 adds 12. QtPedido
                        // then mirrors QtCarrinho so the "AtualizarCarrinho" message carries the
                        // new total.
                        if (produto.Fracionamento == 0)
                        {
                            produto.QtCarrinho += QtdAddOrRemove;
                        }
                        else
                        {
                            produto.QtCarrinho += QtdAddOrRemove * produto.Fracionamento;
                        }
                        produto.QtPedido = produto.QtCarrinho;
                        ListaProdutos[ListaProdutos.IndexOf(produto)] = produto;
                        MessagingCenter.Send<ViewModelBase, EcomProduto>(this, "AtualizarCarrinho", produto);
                    }
                    catch (Exception e)
                    {
                        // On failure QtdInteira goes back to its value before the tap, qtd minus
                        // one.
                        produto.QtdInteira = qtd - QtdAddOrRemove;
                        await Global.MessageService.ShowMessageAsync(e.Message, "Erro");
                    }
                    finally
                    {
                        IsBusy = false;
                    }
                }
            }
        }
        /// <summary>
        /// Toggles the favorite flag. The flag is set from whatever the delete or insert call
        /// returns rather than simply inverted, so the shown state follows the server's answer.
        /// </summary>
        async Task Favoritar(EcomProduto produto)
        {
            if (_IsConvidado)
                VerificarAcessoUsuarioConvidado();
            else
            {
                if (IsBusy) return;
                IsBusy = true;
                try
                {
                    if (produto.Favorito)
                        produto.Favorito = await Api.Ecommerce.ExcluirFavoritoDeleteAsync(Global.CdEmpresa, produto.CdProduto);
                    else
                        produto.Favorito = await Api.Ecommerce.IncluirFavoritoPostAsync(Global.CdEmpresa, produto.CdProduto);
                    ListaProdutos[ListaProdutos.IndexOf(produto)] = produto;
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
        }
        /// <summary>
        /// Clears filters first, before the busy check, so even a skipped reload resets the display
        /// to the unfiltered list. Without a selected address it navigates to address selection
        /// instead of loading. Otherwise it requests only promotional products for the company and
        /// the address's branch, then rebuilds the displayed collection from the result.
        /// </summary>
        async Task ExecuteLoadCommand()
        {
            LimparFiltros();
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                if (Global.EcomEndereco == null)
                {
                    await Global.NavigationService.NavigateToSelecaoEndereco(_IsConvidado);
                }
                else
                {
                    EcomFiltro filtro = new EcomFiltro
                    {
                        Promocao = true
                    };
                    _listaProdutosOriginal = await Api.Ecommerce.ListaProdutosGetAsync(Global.CdEmpresa, Global.EcomEndereco?.CdFilialEcom ?? 0, filtro);
                    // This call receives a new list built from the loaded products, not the field
                    // itself.
                    Global.TrataProdutosEntregaExpressa((_listaProdutosOriginal).ToList(), false, 0);
                    ListaProdutos = new ObservableCollection<EcomProduto>(_listaProdutosOriginal);
                }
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
        /// Opens the filter page with a copy of the unfiltered list and the "Ofertas" tag, which is
        /// the tag the "Filtrar" and "LimparFiltro" subscriptions check for.
        /// </summary>
        async Task MostrarFiltros()
        {
            Views.Filtros filtroPagina = new Views.Filtros((_listaProdutosOriginal).ToList(), "Ofertas");
            await App.Current.MainPage.Navigation.PushAsync(filtroPagina);
        }
        /// <summary>
        /// Resets the filter stored in Global.EcomFiltro and shows the full loaded list again; it
        /// is also the fallback for filter errors and for filters that select nothing.
        /// </summary>
        void LimparFiltros()
        {
            Global.EcomFiltro = null;
            TemFiltro = false;
            ListaProdutos = new ObservableCollection<EcomProduto>(_listaProdutosOriginal);
        }
        /// <summary>
        /// Declared async void and started from a MessagingCenter callback, so nothing awaits it;
        /// exceptions are caught here, and any error also restores the unfiltered list.
        /// </summary>
        async void FiltrarLista()
        {
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                TemFiltro = false;
                // Filter types combine by successive narrowing. lista starts null, the first type
                // with a checked item filters the original list, and each later type filters lista
                // further. A type with nothing checked is skipped entirely.
                if (Global.EcomFiltro?.Tipos?.Count() > 0)
                {
                    List<EcomProduto> lista = null;

                    foreach (TiposDeFiltro Filtro in Global.EcomFiltro.Tipos)
                    {
                        if (Filtro.FiltrosItens.Count(m => m.Checked) > 0)
                        {
                            TemFiltro = true;
                            switch (Filtro.Codigo)
                            {
                                case FiltrosTipo.COMPRADOSUTILIZADOS:
                                    // Each checked item here narrows the list again, so checking
                                    // both bought and favorites keeps only products that are both.
                                    foreach (var item in Filtro.FiltrosItens.Where(m => m.Checked))
                                        switch (item.Codigo)
                                        {
                                            case FiltrosTipoItens.JACOMPRADOS:
                                                if (lista != null)
                                                    lista = lista.Where(t => t.Comprado).ToList();
                                                else
                                                    lista = _listaProdutosOriginal.Where(t => t.Comprado).ToList();
                                                break;
                                            case FiltrosTipoItens.OFERTAS:
                                                if (lista != null)
                                                    lista = lista.Where(t => t.InPromocao).ToList();
                                                else
                                                    lista = _listaProdutosOriginal.Where(t => t.InPromocao).ToList();
                                                break;
                                            case FiltrosTipoItens.FAVORITOS:
                                                if (lista != null)
                                                    lista = lista.Where(t => t.Favorito).ToList();
                                                else
                                                    lista = _listaProdutosOriginal.Where(t => t.Favorito).ToList();
                                                break;
                                        }
                                    break;
                                // The group join pairs each product with the filter items whose
                                // trimmed name equals its trimmed category, and keeps the product
                                // when any paired item is checked. Checked categories therefore
                                // act as alternatives: with A and B checked, products of either
                                // category pass.
                                case FiltrosTipo.CATEGORIA:
                                    if (lista != null)
                                        lista = (from produto in lista
                                                 join categoria in Filtro.FiltrosItens on produto.Categoria?.Trim() equals categoria.Nome.Trim() into listaJoin
                                                 where listaJoin.Any(b => b.Checked)
                                                 select produto).ToList();
                                    else
                                        lista = (from produto in _listaProdutosOriginal
                                                 join categoria in Filtro.FiltrosItens on produto.Categoria?.Trim() equals categoria.Nome.Trim() into listaJoin
                                                 where listaJoin.Any(b => b.Checked)
                                                 select produto).ToList();
                                    break;
                                case FiltrosTipo.RESTRICAO:
                                    // Restrictions are flattened first, so a product matching two
                                    // checked restrictions appears twice in lista; the Distinct
                                    // applied below collapses such repeats.
                                    if (lista != null)
                                        lista = (from produto in lista
                                                 from produtorestricao in produto.Restricoes
                                                 join restricao in Filtro.FiltrosItens on produtorestricao.Trim() equals restricao.Nome.Trim() into listaJoin
                                                 where listaJoin.Any(b => b.Checked)
                                                 select produto).ToList();
                                    else
                                        lista = (from produto in _listaProdutosOriginal
                                                 from produtorestricao in produto.Restricoes
                                                 join restricao in Filtro.FiltrosItens on produtorestricao.Trim() equals restricao.Nome.Trim() into listaJoin
                                                 where listaJoin.Any(b => b.Checked)
                                                 select produto).ToList();
                                    break;
                                // Country is compared without trimming, unlike category,
                                // restriction and brand.
                                case FiltrosTipo.PAIS:
                                    if (lista != null)
                                        lista = (from produto in lista
                                                 join pais in Filtro.FiltrosItens on produto.Pais equals pais.Nome into listaJoin
                                                 where listaJoin.Any(b => b.Checked)
                                                 select produto).ToList();
                                    else
                                        lista = (from produto in _listaProdutosOriginal
                                                 join pais in Filtro.FiltrosItens on produto.Pais equals pais.Nome into listaJoin
                                                 where listaJoin.Any(b => b.Checked)
                                                 select produto).ToList();
                                    break;
                                case FiltrosTipo.MARCAS:
                                    if (lista != null)
                                        lista = (from produto in lista
                                                 join marcas in Filtro.FiltrosItens on produto.Marca?.Trim() equals marcas.Nome.Trim() into listaJoin
                                                 where listaJoin.Any(b => b.Checked)
                                                 select produto).ToList();
                                    else
                                        lista = (from produto in _listaProdutosOriginal
                                                 join marcas in Filtro.FiltrosItens on produto.Marca?.Trim() equals marcas.Nome.Trim() into listaJoin
                                                 where listaJoin.Any(b => b.Checked)
                                                 select produto).ToList();
                                    break;
                            }
                        }
                    }
                    // Sorting also applies when no filter item is checked; in that case the
                    // current ListaProdutos is sorted as it stands. With neither a checked item
                    // nor an ordering above NOTHING, the filter is cleared.
                    if (TemFiltro || Global.EcomFiltro.Ordenacao > Ordenacao.NOTHING)
                    {
                        if (TemFiltro)
                            ListaProdutos = new ObservableCollection<EcomProduto>((lista).Distinct());

                        switch (Global.EcomFiltro.Ordenacao)
                        {
                            case Ordenacao.AZ:
                                ListaProdutos = new ObservableCollection<EcomProduto>((ListaProdutos.OrderBy(r => r.NmProduto)).ToList());
                                break;
                            case Ordenacao.CURVA_ABC:
                                ListaProdutos = new ObservableCollection<EcomProduto>((ListaProdutos.OrderBy(r => r.CurvaABCPosicao)).ToList());
                                break;
                            case Ordenacao.MENOR_PRECO:
                                // Price order uses the promotional price for products in promotion
                                // and the regular price otherwise; an item priced 10.00 with a
                                // promotional 7.50 sorts as 7.50.
                                ListaProdutos = new ObservableCollection<EcomProduto>((ListaProdutos.OrderBy(r => r.InPromocao ? r.PrecoPromocaoComFator : r.PrecoComFator)).ToList());
                                break;
                            case Ordenacao.MAIOR_PRECO:
                                ListaProdutos = new ObservableCollection<EcomProduto>((ListaProdutos.OrderByDescending(r => r.InPromocao ? r.PrecoPromocaoComFator : r.PrecoComFator)).ToList());
                                break;
                        }
                    }
                    else
                        LimparFiltros();
                }
                else
                    LimparFiltros();
            }
            catch (Exception e)
            {
                // Any failure in the filter pass falls back to the full list before the error is
                // shown.
                LimparFiltros();
                await Global.MessageService.ShowMessageAsync(e.Message, "Erro");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
