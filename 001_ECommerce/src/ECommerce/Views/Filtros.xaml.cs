/*
 * Shows a filter and sort screen for a product list and keeps the user's choices in the app-wide
 * Global.EcomFiltro. When that object is null, the constructor builds filter groups from the
 * products it receives: types (already bought, on promotion, favorites), categories, restrictions,
 * country of origin and brand. Any group with no options is left out. Later openings reuse the
 * stored groups as they are. Tapping a sort option stores it in Global.EcomFiltro.Ordenacao and
 * highlights its frame. The Filtrar and LimparFiltro buttons send a MessagingCenter message
 * carrying the calling page's identifier and then pop this page; the filtering itself is left to
 * whoever subscribes to those messages.
 */
using Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Filtros : ContentPage
    {
        /// <summary>
        /// Identifier supplied by the caller and sent back unchanged as the message argument, so
        /// subscribers can tell which page opened the filter.
        /// </summary>
        private string _paginaQueChamouFiltro;
        public Filtros(List<EcomProduto> produtos, string paginaQueChamouFiltro)
        {
            InitializeComponent();
            _paginaQueChamouFiltro = paginaQueChamouFiltro;
            // MontaFiltros is async void and is not awaited, but its only await is inside the
            // catch. The whole build therefore runs synchronously inside the constructor, after
            // InitializeComponent has created the named controls it uses.
            MontaFiltros(produtos);
        }
        private async void MontaFiltros(List<EcomProduto> produtos)
        {
            try
            {
                // Groups are built only once. While Global.EcomFiltro exists, a different product
                // list passed to a later page is ignored. Global.EcomFiltro is assigned before its
                // groups are added, so an exception partway through leaves it holding only the
                // groups added so far.
                if (Global.EcomFiltro == null)
                {
                    Global.EcomFiltro = new EcomFiltro();
                    Global.EcomFiltro.Tipos = new List<TiposDeFiltro>();

                    // Each flag is true when at least one product has that attribute. For example,
                    // if only one product has Comprado set, the Tipos group gets just the "Já
                    // Comprei" item.
                    bool TemJaComprados = produtos.Where(p => p.Comprado == true).Count() > 0;
                    bool TemEmPromocao = produtos.Where(p => p.InPromocao == true).Count() > 0;
                    bool TemFavoritos = produtos.Where(p => p.Favorito == true).Count() > 0;

                    // The Tipos group is added only when it will contain at least one item, the
                    // same rule used for every other group.
                    if (TemJaComprados || TemEmPromocao || TemFavoritos)
                    {
                        TiposDeFiltro tiposDeFiltro = new TiposDeFiltro()
                        { Codigo = FiltrosTipo.Tipo, Titulo = "Tipos" };
                        if (TemJaComprados)
                        {
                            tiposDeFiltro.FiltrosItens.Add(new TiposDeFiltroItens()
                            {
                                Codigo = FiltrosTipoItens.JaComprei,
                                Nome = "Já Comprei"
                            });
                        }

                        if (TemEmPromocao)
                        {
                            tiposDeFiltro.FiltrosItens.Add(new TiposDeFiltroItens()
                            {
                                Codigo = FiltrosTipoItens.Promocao,
                                Nome = "Promoção"
                            });
                        }

                        if (TemFavoritos)
                        {
                            tiposDeFiltro.FiltrosItens.Add(new TiposDeFiltroItens()
                            {
                                Codigo = FiltrosTipoItens.Favoritos,
                                Nome = "Favoritos"
                            });
                        }
                        Global.EcomFiltro.Tipos.Add(tiposDeFiltro);
                    }

                    // Distinct, non-blank categories in ascending order; GroupBy/Select removes
                    // duplicates. The query is deferred and runs twice, once for Count and once
                    // for the foreach. These items get only a Nome and no Codigo.
                    IOrderedEnumerable<String> listaCategorias = produtos.Where(c => !String.IsNullOrWhiteSpace(c.Categoria)).GroupBy(c => c.Categoria).Select(c => c.Key).OrderBy(c => c);
                    if (listaCategorias.Count() > 0)
                    {
                        TiposDeFiltro tiposDeFiltro = new TiposDeFiltro()
                        { Codigo = FiltrosTipo.Categoria, Titulo = "Categorias" };

                        foreach (String item in listaCategorias)
                        {
                            tiposDeFiltro.FiltrosItens.Add(new TiposDeFiltroItens()
                            {
                                Nome = item
                            });
                        }

                        Global.EcomFiltro.Tipos.Add(tiposDeFiltro);
                    }

                    List<String> listaRestricoes = new List<String>();
                    // Flattens every product's restriction list into one list. Each product's
                    // Restricoes must be non-null; a null reaches the catch. Blank entries are not
                    // filtered out here, unlike the other groups.
                    produtos.Where(r => r.Restricoes.Count() > 0).ToList().ForEach(r => { listaRestricoes.AddRange(r.Restricoes); });
                    // Removes duplicates, then sorts. For example, ["Glúten","Lactose"] and
                    // ["Lactose"] become ["Glúten","Lactose"].
                    listaRestricoes = listaRestricoes.Distinct().OrderBy(r => r).ToList();

                    if (listaRestricoes.Count() > 0)
                    {
                        TiposDeFiltro tiposDeFiltro = new TiposDeFiltro()
                        { Codigo = FiltrosTipo.Restricoes, Titulo = "Restrições" };

                        foreach (String item in listaRestricoes)
                        {
                            tiposDeFiltro.FiltrosItens.Add(new TiposDeFiltroItens()
                            {
                                Nome = item
                            });
                        }

                        Global.EcomFiltro.Tipos.Add(tiposDeFiltro);
                    }

                    // Built the same way as categories, grouping by the raw country value without
                    // trimming.
                    IOrderedEnumerable<String> listaPaisOrigem = produtos.Where(c => !String.IsNullOrWhiteSpace(c.Pais)).GroupBy(p => p.Pais).Select(p => p.Key).OrderBy(p => p);
                    if (listaPaisOrigem.Count() > 0)
                    {
                        TiposDeFiltro tiposDeFiltro = new TiposDeFiltro()
                        { Codigo = FiltrosTipo.PaisOrigem, Titulo = "País de origem" };

                        foreach (String item in listaPaisOrigem)
                        {
                            tiposDeFiltro.FiltrosItens.Add(new TiposDeFiltroItens()
                            {
                                Nome = item
                            });
                        }

                        Global.EcomFiltro.Tipos.Add(tiposDeFiltro);
                    }

                    // Brands are grouped by their trimmed value, so " Marca" and "Marca" become a
                    // single option. Categories and countries are not trimmed.
                    IOrderedEnumerable<String> listaMarca = produtos.Where(m => !String.IsNullOrWhiteSpace(m.Marca)).GroupBy(m => m.Marca.Trim()).Select(m => m.Key).OrderBy(m => m);
                    if (listaMarca.Count() > 0)
                    {
                        TiposDeFiltro tiposDeFiltro = new TiposDeFiltro()
                        { Codigo = FiltrosTipo.Marca, Titulo = "Marca" };

                        foreach (String item in listaMarca)
                        {
                            tiposDeFiltro.FiltrosItens.Add(new TiposDeFiltroItens()
                            {
                                Nome = item
                            });
                        }

                        Global.EcomFiltro.Tipos.Add(tiposDeFiltro);
                    }
                }

                // With no groups at all, for example an empty product list or products with no
                // flags or attributes, the header is hidden and the list binds to an empty
                // collection.
                if (Global.EcomFiltro.Tipos.Count() == 0)
                {
                    cabecalho.IsVisible = false;
                }

                // Restores the highlight for the sort order already stored, so reopening the page
                // shows the earlier choice.
                SelecionaOrdenacao(Global.EcomFiltro.Ordenacao);

                lista.ItemsSource = Global.EcomFiltro.Tipos;
            }
            catch (Exception ex)
            {
                // The error is shown with the title "Filtro". Any controls set before the failure
                // keep their state, and the page stays open.
                await Global.MessageService.ShowMessageAsync(ex.Message, "Filtro");
            }
        }

        /// <summary>
        /// The message goes out before the pop, so subscribers receive the caller identifier while
        /// this page is still on the stack.
        /// </summary>
        private async void LimparFiltro_Clicked(object sender, EventArgs e)
        {
            MessagingCenter.Send(this, "LimparFiltro", _paginaQueChamouFiltro);
            // Pops from the application's main page navigation stack, not from this page's own
            // Navigation property.
            await Application.Current.MainPage.Navigation.PopAsync();
        }

        private async void Filtrar_Clicked(object sender, EventArgs e)
        {
            MessagingCenter.Send(this, "Filtrar", _paginaQueChamouFiltro);
            await Application.Current.MainPage.Navigation.PopAsync();
        }

        /// <summary>
        /// Each tap handler writes the shared state first, then refreshes the visuals. The choice
        /// stays in Global.EcomFiltro after the page closes.
        /// </summary>
        private void OrdemAlfabetica_Tapped(object sender, EventArgs e)
        {
            Global.EcomFiltro.Ordenacao = Ordenacao.OrdemAlfabetica;
            SelecionaOrdenacao(Ordenacao.OrdemAlfabetica);
        }

        private void MaiorPreco_Tapped(object sender, EventArgs e)
        {
            Global.EcomFiltro.Ordenacao = Ordenacao.MaiorPreco;
            SelecionaOrdenacao(Ordenacao.MaiorPreco);
        }

        private void MenorPreco_Tapped(object sender, EventArgs e)
        {
            Global.EcomFiltro.Ordenacao = Ordenacao.MenorPreco;
            SelecionaOrdenacao(Ordenacao.MenorPreco);
        }

        private void Relevancia_Tapped(object sender, EventArgs e)
        {
            Global.EcomFiltro.Ordenacao = Ordenacao.Relevancia;
            SelecionaOrdenacao(Ordenacao.Relevancia);
        }

        /// <summary>
        /// Exactly one of the four frames turns LightGray and the label names that order. Any other
        /// value clears every frame and leaves the label as the bare "Ordenar por".
        /// </summary>
        private void SelecionaOrdenacao(Ordenacao ordenacao)
        {
            switch (ordenacao)
            {
                case Ordenacao.OrdemAlfabetica:
                    frameOrdemAlfabetica.BackgroundColor = Color.LightGray;
                    frameRelevancia.BackgroundColor = Color.Transparent;
                    frameMenorPreco.BackgroundColor = Color.Transparent;
                    frameMaiorPreco.BackgroundColor = Color.Transparent;
                    lblOrdenacao.Text = "Ordenar por: Ordem Alfabética";
                    break;
                case Ordenacao.Relevancia:
                    frameOrdemAlfabetica.BackgroundColor = Color.Transparent;
                    frameRelevancia.BackgroundColor = Color.LightGray;
                    frameMenorPreco.BackgroundColor = Color.Transparent;
                    frameMaiorPreco.BackgroundColor = Color.Transparent;
                    lblOrdenacao.Text = "Ordenar por: Relevância";
                    break;
                case Ordenacao.MenorPreco:
                    frameOrdemAlfabetica.BackgroundColor = Color.Transparent;
                    frameRelevancia.BackgroundColor = Color.Transparent;
                    frameMenorPreco.BackgroundColor = Color.LightGray;
                    frameMaiorPreco.BackgroundColor = Color.Transparent;
                    lblOrdenacao.Text = "Ordenar por: Menor Preço";
                    break;
                case Ordenacao.MaiorPreco:
                    frameOrdemAlfabetica.BackgroundColor = Color.Transparent;
                    frameRelevancia.BackgroundColor = Color.Transparent;
                    frameMenorPreco.BackgroundColor = Color.Transparent;
                    frameMaiorPreco.BackgroundColor = Color.LightGray;
                    lblOrdenacao.Text = "Ordenar por: Maior Preço";
                    break;
                // Covers any Ordenacao value not listed above, so no option appears selected.
                default:
                    frameOrdemAlfabetica.BackgroundColor = Color.Transparent;
                    frameRelevancia.BackgroundColor = Color.Transparent;
                    frameMenorPreco.BackgroundColor = Color.Transparent;
                    frameMaiorPreco.BackgroundColor = Color.Transparent;
                    lblOrdenacao.Text = "Ordenar por";
                    break;
            }
        }
    }
}
