/*
 * Shows the user's favorited products and lets them adjust cart quantities, unfavorite items, open
 * product details and filter or sort the list. ExecuteLoadCommand fetches favorites for the
 * selected address's branch into _listaProdutosOriginal. The bound ListaProdutos is rebuilt from
 * that list by LimparFiltros, or narrowed and sorted by FiltrarLista when the Filtros page sends a
 * "Favoritos" message. Cart changes go to the API and are broadcast as "AtualizarCarrinho", which
 * this instance also handles to sync quantities. One IsBusy flag makes load, unfavorite, add,
 * remove and filter return early while another of them is running.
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
    /// <summary>
    /// Guests (isConvidado true) get VerificarAcessoUsuarioConvidado instead of the favorite and
    /// cart API calls; navigation and filtering work the same for them.
    /// </summary>
    public class FavoritosViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared busy flag: ExecuteLoadCommand, Favoritar, AdicionarProdutos, RemoverProdutos and
        /// FiltrarLista all return early while it is set, so taps during a request are dropped, not
        /// queued.
        /// </summary>
        bool _isBusy;
        public ICommand LoadCommand { get; set; }

        /// <summary>
        /// Set by FiltrarLista only when at least one filter item is checked; ordering alone leaves
        /// it false.
        /// </summary>
        bool _temFiltro;
        public ICommand AdicionarProdutosCommand { get; set; }
        public ICommand RemoverProdutosCommand { get; set; }
        public ICommand FavoritarCommand { get; set; }
        public ICommand DetalhesDoProdutoCommand { get; set; }
        public ICommand MostrarFiltrosCommand { get; set; }

        /// <summary>
        /// What the page shows; may be a filtered or sorted subset of _listaProdutosOriginal
        /// holding the same product instances.
        /// </summary>
        ObservableCollection<EcomProduto> _listaProdutos;
        /// <summary>
        /// Full result of the last load and the base every filter and LimparFiltros rebuild from;
        /// items must be removed here too or a later filter brings them back.
        /// </summary>
        IList<EcomProduto> _listaProdutosOriginal;

        /// <summary>
        /// Fixed at construction and also passed to navigation so detail and address screens know
        /// the user is a guest.
        /// </summary>
        readonly bool _IsConvidado;

        /// <summary>
        /// Notifies on every set, even when the value is unchanged.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                Notify("IsBusy");
            }
        }

        public bool TemFiltro
        {
            get { return _temFiltro; }
            set
            {
                _temFiltro = value;
                Notify("TemFiltro");
            }
        }

        public ObservableCollection<EcomProduto> ListaProdutos
        {
            get { return _listaProdutos; }
            set
            {
                _listaProdutos = value;
                Notify("ListaProdutos");
            }
        }

        /// <summary>
        /// Each command wraps an async method; the MessagingCenter subscriptions below use this
        /// instance as subscriber and last as long as it stays subscribed.
        /// </summary>
        public FavoritosViewModel(bool isConvidado)
        {
            _IsConvidado = isConvidado;
            ListaProdutos = new ObservableCollection<EcomProduto>();
            _listaProdutosOriginal = new List<EcomProduto>();

            LoadCommand = new Command(async () => await ExecuteLoadCommand());

            AdicionarProdutosCommand = new Command<EcomProduto>(async (produto) => await AdicionarProdutos(produto));

            RemoverProdutosCommand = new Command<EcomProduto>(async (produto) => await RemoverProdutos(produto));

            FavoritarCommand = new Command<EcomProduto>(async (produto) => await Favoritar(produto));

            DetalhesDoProdutoCommand = new Command<EcomProduto>(async (produto) => await DetalhesDoProduto(produto));

            MostrarFiltrosCommand = new Command(async () => await MostrarFiltros());

            // The Filtros page sends the screen key as the argument, so messages meant for other
            // product lists are ignored here.
            MessagingCenter.Subscribe<eCommerce.Views.Filtros, string>(this, "Filtrar", (sender, args) =>
            {
                if (args == "Favoritos")
                {
                    FiltrarLista();
                }
            });

            MessagingCenter.Subscribe<eCommerce.Views.Filtros, string>(this, "LimparFiltro", (sender, args) =>
            {
                if (args == "Favoritos")
                {
                    LimparFiltros();
                }
            });

            // Raised by any ViewModelBase, including this one after add or remove. Nothing happens
            // while the list is empty. A positive product code copies QtPedido into both
            // quantities of the matching favorite; a code of zero or less reloads everything.
            MessagingCenter.Subscribe<ViewModelBase, EcomProduto>(this, "AtualizarCarrinho", async (sender, produto) =>
            {
                if (_listaProdutosOriginal?.Count() > 0)
                {
                    if (produto.CdProduto > 0)
                    {
                        var prod = _listaProdutosOriginal.FirstOrDefault(p => p.CdProduto == produto.CdProduto);
                        if (prod != null)
                        {
                            prod.QtPedido = produto.QtPedido;
                            prod.QtCarrinho = produto.QtPedido;
                            // Writing the item back at its own index raises a Replace change, so
                            // bindings redraw it even though the instance is the same.
                            _listaProdutosOriginal[_listaProdutosOriginal.IndexOf(prod)] = prod;

                            // ListaProdutos may be filtered, so the product is updated there only
                            // if it is currently shown.
                            var item = ListaProdutos.FirstOrDefault(p => p.CdProduto == prod.CdProduto);
                            if (item != null)
                            {
                                ListaProdutos[ListaProdutos.IndexOf(item)] = prod;
                            }
                        }
                    }
                    else
                    {
                        await ExecuteLoadCommand();
                    }
                }
            });
        }

        private async Task DetalhesDoProduto(EcomProduto produto)
        {
            await Global.NavigationService.NavigateToProdutoDetalhe(produto, _IsConvidado);
        }

        /// <summary>
        /// Favorites shown here are already favorited, so this only deletes the favorite on the
        /// server and then drops the product from both lists.
        /// </summary>
        async Task Favoritar(EcomProduto produto)
        {
            if (_IsConvidado)
                VerificarAcessoUsuarioConvidado();
            else
            {
                if (IsBusy)
                    return;

                IsBusy = true;
                try
                {
                    await Api.Ecommerce.ExcluirFavoritoDeleteAsync(Global.CdEmpresa, produto.CdProduto);
                    // Remove finds the product by equality, which matches because the command
                    // passes an instance taken from these lists.
                    ListaProdutos.Remove(produto);
                    _listaProdutosOriginal.Remove(produto);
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
        /// Units added or removed per tap; cart quantity changes by this times Fracionamento.
        /// </summary>
        const int QtdAddOrRemove = 1;

        /// <summary>
        /// Does nothing when QtdInteira is already zero. Example: QtdInteira 3 becomes 2, the
        /// product is sent with AlterarProdutoPutAsync, and with Fracionamento 0.5 QtCarrinho goes
        /// from 1.5 to 1.0. If QtdInteira was 1 it becomes 0, the product is removed from the cart
        /// and both quantities are zeroed.
        /// </summary>
        async Task RemoverProdutos(EcomProduto produto)
        {
            if (_IsConvidado)
                VerificarAcessoUsuarioConvidado();
            else
            {
                if (IsBusy)
                    return;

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
                            produto.QtCarrinho = 0.00M;
                        }
                        else
                        {
                            await Api.Ecommerce.AlterarProdutoPutAsync(produto);

                            // A Fracionamento of 0 is treated as 1, so whole-unit products change
                            // by exactly one.
                            produto.QtCarrinho -= QtdAddOrRemove * (produto.Fracionamento == 0 ? 1.0M : produto.Fracionamento);
                        }
                        ListaProdutos[ListaProdutos.IndexOf(produto)] = produto;
                        MessagingCenter.Send<ViewModelBase, EcomProduto>(this, "AtualizarCarrinho", produto);

                    }
                }
                catch (Exception e)
                {
                    // Undoes the decrement so the local count matches the server after a failed
                    // call; zeroing only happens after a successful removal.
                    produto.QtdInteira += QtdAddOrRemove;
                    await Global.MessageService.ShowMessageAsync(e.Message, "Erro");
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// The limits are checked before IsBusy is set. Example: QtdInteira 5 and
        /// QtDisponivelInteiro 5 gives qtd 6, so the stock message is shown and nothing is sent.
        /// Any total above 99 is refused first, whatever the stock.
        /// </summary>
        async Task AdicionarProdutos(EcomProduto produto)
        {
            if (_IsConvidado)
                VerificarAcessoUsuarioConvidado();
            else
            {
                if (IsBusy)
                    return;

                var qtd = produto.QtdInteira + QtdAddOrRemove;
                if (qtd > 99)
                    await Global.MessageService.ShowMessageAsync("Quantidade do item pedido não pode ultrapassar 99.", "Erro");
                else if (qtd > produto.QtDisponivelInteiro)
                    await Global.MessageService.ShowMessageAsync($"Quantidade disponível: {produto.QtDisponivelInteiro}", "Ops!");
                else
                {
                    IsBusy = true;

                    try
                    {
                        // The request carries the single unit being added in QtdInteira, not the
                        // new total held in qtd.
                        produto.QtdInteira = QtdAddOrRemove;
                        await Api.Ecommerce.EnviarProdutoPostAsync(produto, Global.EcomEndereco.CdFilialEcom);

                        // With Fracionamento 0.25 and QtCarrinho 0.5, QtCarrinho becomes 0.75 and
                        // QtPedido is set to match. The message handler then writes the same value
                        // back.
                        produto.QtCarrinho += QtdAddOrRemove * (produto.Fracionamento == 0 ? 1.0M : produto.Fracionamento);
                        produto.QtPedido = produto.QtCarrinho;

                        ListaProdutos[ListaProdutos.IndexOf(produto)] = produto;
                        MessagingCenter.Send<ViewModelBase, EcomProduto>(this, "AtualizarCarrinho", produto);

                    }
                    catch (Exception e)
                    {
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
        /// Filters are cleared before the busy check, so even a skipped load resets the view to the
        /// last full list. Without a selected address the user goes to address selection and the
        /// lists stay as they were.
        /// </summary>
        async Task ExecuteLoadCommand()
        {
            LimparFiltros();

            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                if (Global.EcomEndereco == null)
                    await Global.NavigationService.NavigateToSelecaoEndereco(_IsConvidado);
                else
                {
                    EcomFiltro ecomFiltro = new EcomFiltro();
                    // Asks the server for favorited products only; the other EcomFiltro fields
                    // keep their defaults.
                    ecomFiltro.Favorito = true;
                    _listaProdutosOriginal = await Api.Ecommerce.ListaProdutosGetAsync(Global.CdEmpresa, Global.EcomEndereco?.CdFilialEcom ?? 0, ecomFiltro);
                    // ToList passes a new list with the same product objects, so changes made to
                    // the products show here but changes to that list do not.
                    Global.TrataProdutosEntregaExpressa(_listaProdutosOriginal.ToList(), false);
                    // Replaces the bound collection, which raises one ListaProdutos notification
                    // instead of per-item changes.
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

        async Task MostrarFiltros()
        {
            // Passes a copy of the full, unfiltered list and the "Favoritos" key that the Filtrar
            // and LimparFiltro subscriptions check.
            await Application.Current.MainPage.Navigation.PushAsync(new eCommerce.Views.Filtros(_listaProdutosOriginal.ToList(), "Favoritos"));
        }

        void LimparFiltros()
        {
            // Global.EcomFiltro is shared state read by FiltrarLista, so clearing it also clears
            // the chosen ordering.
            Global.EcomFiltro = null;
            TemFiltro = false;
            ListaProdutos = new ObservableCollection<EcomProduto>(_listaProdutosOriginal);
        }

        /// <summary>
        /// async void because it runs from a message handler; every exception is caught below, so
        /// none escapes to the caller. Each filter type with a checked item narrows listaProdutoAux
        /// further, starting from the full list, so different types combine as AND. Example:
        /// checked category and checked brand keep only products in that category and of that
        /// brand.
        /// </summary>
        async void FiltrarLista()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                TemFiltro = false;
                if (Global.EcomFiltro != null && Global.EcomFiltro.Tipos?.Count() > 0)
                {
                    List<EcomProduto> listaProdutoAux = null;
                    foreach (var tipo in Global.EcomFiltro.Tipos)
                    {
                        // Filter types with no checked item are skipped and do not narrow the
                        // list.
                        if (tipo.FiltrosItens.Count(m => m.Checked) > 0)
                        {
                            TemFiltro = true;
                            switch (tipo.Codigo)
                            {
                                case FiltrosTipo.Especial:
                                    // Within the special type, each checked item narrows again, so
                                    // "Promocoes" plus "MaisComprados" keeps only products that
                                    // are both.
                                    foreach (var item in tipo.FiltrosItens.Where(m => m.Checked))
                                    {
                                        switch (item.Codigo)
                                        {
                                            case FiltrosTipoItens.MaisComprados:
                                                if (listaProdutoAux != null)
                                                    listaProdutoAux = listaProdutoAux.Where(t => t.Comprado).ToList();
                                                else
                                                    listaProdutoAux = _listaProdutosOriginal.Where(t => t.Comprado).ToList();
                                                break;
                                            case FiltrosTipoItens.Promocoes:
                                                if (listaProdutoAux != null)
                                                    listaProdutoAux = listaProdutoAux.Where(t => t.InPromocao).ToList();
                                                else
                                                    listaProdutoAux = _listaProdutosOriginal.Where(t => t.InPromocao).ToList();
                                                break;
                                            case FiltrosTipoItens.Favoritos:
                                                if (listaProdutoAux != null)
                                                    listaProdutoAux = listaProdutoAux.Where(t => t.Favorito).ToList();
                                                else
                                                    listaProdutoAux = _listaProdutosOriginal.Where(t => t.Favorito).ToList();
                                                break;
                                        }
                                    }
                                    break;
                                case FiltrosTipo.Categorias:
                                    // The join pairs each product with the filter item whose
                                    // trimmed name equals its trimmed category; the Where keeps
                                    // checked ones, so checked categories combine as OR. Products
                                    // with a null category never match.
                                    if (listaProdutoAux != null)
                                        listaProdutoAux = listaProdutoAux.Join(tipo.FiltrosItens, produto => produto.Categoria?.Trim(), categoria => categoria.Nome.Trim(),
                                            (produto, categoria) => new { produto, categoria }).Where(b => b.categoria.Checked).Select(b => b.produto).ToList();
                                    else
                                        listaProdutoAux = _listaProdutosOriginal.Join(tipo.FiltrosItens, produto => produto.Categoria?.Trim(), categoria => categoria.Nome.Trim(),
                                            (produto, categoria) => new { produto, categoria }).Where(b => b.categoria.Checked).Select(b => b.produto).ToList();
                                    break;
                                case FiltrosTipo.Restricoes:
                                    if (listaProdutoAux != null)
                                    {
                                        // A product is paired once per restriction it has, so it
                                        // can appear several times; Distinct below removes the
                                        // repeats.
                                        listaProdutoAux = listaProdutoAux.SelectMany(produto => produto.Restricoes, (produto, produtorestricao) => new { produto, produtorestricao }).Join(tipo.FiltrosItens, b => b.produtorestricao.Trim(), restricao => restricao.Nome.Trim(),
                                            (b, restricao) => new { b, restricao }).Where(b => b.restricao.Checked).Select(b => b.b.produto).ToList();
                                    }
                                    else
                                        listaProdutoAux = _listaProdutosOriginal.SelectMany(produto => produto.Restricoes, (produto, produtorestricao) => new { produto, produtorestricao }).Join(tipo.FiltrosItens, b => b.produtorestricao.Trim(), restricao => restricao.Nome.Trim(),
                                            (b, restricao) => new { b, restricao }).Where(b => b.restricao.Checked).Select(b => b.b.produto).ToList();
                                    break;
                                // Country names are compared without trimming, unlike categories,
                                // restrictions and brands.
                                case FiltrosTipo.Paises:
                                    if (listaProdutoAux != null)
                                        listaProdutoAux = listaProdutoAux.Join(tipo.FiltrosItens, produto => produto.Pais, pais => pais.Nome,
                                            (produto, pais) => new { produto, pais }).Where(b => b.pais.Checked).Select(b => b.produto).ToList();
                                    else
                                        listaProdutoAux = _listaProdutosOriginal.Join(tipo.FiltrosItens, produto => produto.Pais, pais => pais.Nome,
                                            (produto, pais) => new { produto, pais }).Where(b => b.pais.Checked).Select(b => b.produto).ToList();

                                    break;
                                case FiltrosTipo.Marcas:
                                    if (listaProdutoAux != null)
                                        listaProdutoAux = listaProdutoAux.Join(tipo.FiltrosItens, produto => produto.Marca?.Trim(), marcas => marcas.Nome.Trim(),
                                            (produto, marcas) => new { produto, marcas }).Where(b => b.marcas.Checked).Select(b => b.produto).ToList();
                                    else
                                        listaProdutoAux = _listaProdutosOriginal.Join(tipo.FiltrosItens, produto => produto.Marca?.Trim(), marcas => marcas.Nome.Trim(),
                                            (produto, marcas) => new { produto, marcas }).Where(b => b.marcas.Checked).Select(b => b.produto).ToList();
                                    break;
                            }
                        }
                    }

                    // Runs when a filter is checked or any ordering above Padrao is chosen. With
                    // ordering only, the list already bound is sorted as it stands.
                    if (TemFiltro || Global.EcomFiltro.Ordenacao > Ordenacao.Padrao)
                    {
                        if (TemFiltro)
                            ListaProdutos = new ObservableCollection<EcomProduto>(listaProdutoAux.Distinct());
                        switch (Global.EcomFiltro.Ordenacao)
                        {
                            case Ordenacao.AZ:
                                ListaProdutos = new ObservableCollection<EcomProduto>(ListaProdutos.OrderBy(r => r.NmProduto).ToList());
                                break;
                            case Ordenacao.CurvaABC:
                                ListaProdutos = new ObservableCollection<EcomProduto>(ListaProdutos.OrderBy(r => r.CurvaABCPosicao).ToList());
                                break;
                            case Ordenacao.MenorPreco:
                                // Products on promotion are ordered by their promotional price;
                                // the rest use their regular price.
                                ListaProdutos = new ObservableCollection<EcomProduto>(ListaProdutos.OrderBy(r => (r.InPromocao ? r.PrecoPromocaoComFator : r.PrecoComFator)).ToList());
                                break;
                            case Ordenacao.MaiorPreco:
                                ListaProdutos = new ObservableCollection<EcomProduto>(ListaProdutos.OrderByDescending(r => (r.InPromocao ? r.PrecoPromocaoComFator : r.PrecoComFator)).ToList());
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
                // After any error the filters are dropped and the full list is shown, then the
                // message is displayed.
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
