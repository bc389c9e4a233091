/*
 * Each test creates a customer on the in-process server and may open his cart at branch 1 for a
 * new address. It then gets past the tutorial, logs in by CPF, drives the catalogue with phone
 * commands and matches the screen text. A list shows as a line "list NAME:" followed by rows "
 * NAME#n …" numbered from 1. A command target such as "list2#2 ADICIONAR" picks a control in a
 * given row, and Itens counts those rows. Results are cross-checked against the server through the
 * Api clients: cart contents, favourites and the promotion list.
 */
using System.Linq;
using System.Threading.Tasks;
using Model;
using Xunit;

namespace ValvaLia.Tests
{
    // Home, banners, coupons, catalogue, offers, bought before, favourites and product detail (issue 10),
    // driven on the phone as a user does, by a new customer whose cart is open at branch 1.
    public class CatalogoTests : NovoAparelho
    {
        /// <summary>
        /// The address of the open cart. It is set only by Entrar(true) and is needed by
        /// Ambiente.Pedir to place an order there.
        /// </summary>
        int cdEndereco;

        // Logs the customer in on the phone (past the tutorial); returns the home tab. Without a cart, he has only the address "Casa".
        async Task<string> Entrar(bool carrinho = true)
        {
            var usuario = await Ambiente.NovoCliente();
            if (carrinho)
                cdEndereco = await Ambiente.CarrinhoEmCasa();
            else
                await Ambiente.NovoEndereco();
            PassarDoTutorial();
            // Logs in with the CPF and EntrarNoLogin's default password 2468, which is the
            // password every Ambiente customer is registered with; the result is the home tab.
            return EntrarNoLogin(usuario.Cpf);
        }

        [Fact]
        public async Task InicioMostraBannersOfertasECuponsEAdicionaPelaOferta()
        {
            // There is no cart yet, so the home tab's add buttons first ask for a delivery choice.
            var tela = await Entrar(false);
            Assert.Contains("list1#1 [ClicouBannerCommand https://ecommidia.example/118/banners/1.png]", tela);
            Assert.Contains("Ofertas da TV\nlist list2:\n  list2#1 Banana prata (kg) | (500 g) | Por: R$ 2,99 | [ADICIONAR]", tela);
            Assert.Contains("Cupons para usar em nossas lojas", tela);
            // The cart count and total read zero before anything is added.
            Assert.Contains("0\nR$ 0,00\n", tela);

            // Adding with no cart opens the delivery page. Choosing its first option returns to
            // the tabs without adding the item, which is why it is tapped again below and then
            // shows quantity 1.
            Assert.StartsWith("== Entrega ==", Do("tap \"list2#2 ADICIONAR\""));
            Assert.StartsWith("== TabMainPage ==", Do("tap collectionView#1"));
            Do("tap \"list2#2 ADICIONAR\"");
            tela = Do("tap \"list2#3 ADICIONAR\"");
            Assert.Contains("list2#2 1 | Arroz branco tipo 1 5 kg", tela);
            // Two items at quantity 1 each: the count reads 2, and R$ 37,59 is their two prices
            // added.
            Assert.Contains("2\nR$ 37,59\n", tela);
            // After five seconds, the banner carousel has moved on to the second banner.
            Assert.Contains("banners/2.png", Do("wait 5"));
            Assert.StartsWith("== Carrinho ==", Do("tap \"R$ 37,59\""));
        }

        [Fact]
        public async Task BannerAbreSeusProdutosOuOSite()
        {
            await Entrar(false);
            // A banner is also held back by the missing cart: it opens the delivery page, and back
            // returns to the tabs with nothing chosen.
            Assert.StartsWith("== Entrega ==", Do("tap \"list1#1 ClicouBannerCommand\""));
            Assert.StartsWith("== TabMainPage ==", Do("back"));
            Do("tap \"list1#1 ClicouBannerCommand\"");
            var tela = Do("tap collectionView#1");
            Assert.StartsWith("== Produtos ==", tela);
            // Each product the server lists for the banner appears on the page.
            Assert.All(await Api.Banners.ListaProdutosGetAsync(Ambiente.CdEmpresa, 1, 1), p => Assert.Contains(p.NmProduto, tela));
            Assert.Contains("#2 1 | Maçã gala (kg)", Do("tap \"#2 AdicionarProdutosCommand\""));
            // Back on the home tab, the cart counter and total reflect the apple added from the
            // banner page.
            Assert.Contains("1\nR$ 14,85\n", Do("back"));

            // Five seconds later the second banner shows. It links to a site instead of products,
            // so tapping it asks before leaving the app, and Sim opens the link outside it.
            Do("wait 5");
            tela = Do("tap \"list1#1 ClicouBannerCommand\"");
            Assert.Contains("-- alert: Site\nVocê será redirecionado para um site fora do aplicativo. \n\nDeseja Continuar", tela);
            Assert.Contains("(opens https://valvalia.example/ofertas)", Do("answer Sim"));
        }

        [Fact]
        public async Task CupomAtivadoNoInicioApareceNoClube()
        {
            await Entrar();
            // Switching a coupon on from the home tab makes it the only row in the Clube coupon
            // list, shown with its discount and unit limit.
            Assert.Contains("Chocolate 70% cacau 100 g | Desconto: 20% | Limite: 3 unidades | switch: on | Oferta ativada", Do("check \"list4#2 Ativar oferta\""));
            Do("tap Clube");
            var tela = Do("tap Cupom");
            Assert.Contains("list1#1 Válido até:", tela);
            Assert.Contains("Chocolate 70% cacau 100 g | Desconto: 20% | Limite: 3 unidades\n", tela);
            Assert.DoesNotContain("list1#2", tela);
        }

        [Fact]
        public async Task ComprarPorCategoriaPorTextoEPeloCodigoDeBarras()
        {
            await Entrar();
            // The Comprar tab opens on the offers, whose first row is the banana on promotion.
            Assert.Contains("Ofertas\n  listViewProdutos#1 Banana prata", Do("tap Comprar"));
            var tela = Do("tap Hortifrúti");
            // A category shows its subsections as a list of their own above the products. Tapping
            // one replaces the products with that subsection's.
            Assert.Contains("list2#1 [ClicouSubSecaoCommand] | Frutas\n  list2#2 [ClicouSubSecaoCommand] | Legumes e verduras", tela);
            Assert.Contains("listViewProdutos#2 Maçã gala", tela);
            Assert.Contains("listViewProdutos#1 Tomate italiano", Do("tap \"list2#2 ClicouSubSecaoCommand\""));

            // The test expects a two-letter search to leave the list as it was, and a three-letter
            // one to replace it with the matches only.
            Do("type \"Pesquise seu Produto\" ca");
            Assert.Contains("listViewProdutos#1 Tomate italiano", Do("enter \"Pesquise seu Produto\""));
            Do("type \"Pesquise seu Produto\" caf");
            tela = Do("enter \"Pesquise seu Produto\"");
            Assert.Contains("listViewProdutos#1 Café torrado e moído 500 g", tela);
            Assert.DoesNotContain("listViewProdutos#2", tela);

            // The scan button opens the device camera with its prompt. The phone's "scan CODE"
            // command answers it, and the product with that barcode is listed.
            Assert.Contains("-- camera: Aponte a câmera para o código de barras do produto", Do("tap ScanearCommand"));
            Assert.Contains("listViewProdutos#1 Água mineral sem gás 1,5 L", Do("scan 7896000000134"));
            Do("type \"Pesquise seu Produto\" xyz");
            // A search with no match shows a message instead of an empty list.
            Assert.Contains("Nenhum produto encontrado!", Do("enter \"Pesquise seu Produto\""));
        }

        [Fact]
        public async Task FiltroEOrdenacaoVoltamAplicadosALista()
        {
            await Entrar();
            Do("tap Comprar");
            Do("tap Hortifrúti");
            Do("tap MostrarFiltrosCommand");
            // Once Filtrar applies it, sorting by highest price puts the apple at R$ 4,95 ahead of
            // the banana at R$ 2,99.
            Assert.Contains("Ordenar por: Maior Preço", Do("tap frameMaiorPreco"));
            var tela = Do("tap Filtrar");
            Assert.Contains("listViewProdutos#1 Maçã gala (kg)(500 g) | [FavoritarCommand] | R$ 4,95", tela);
            Assert.Contains("listViewProdutos#2 Banana prata", tela);

            Do("tap MostrarFiltrosCommand");
            // Promoção narrows the category to the banana, its only product on promotion; clearing
            // the filter brings both back.
            Assert.Contains("[x] check box | Promoção", Do("check Promoção"));
            tela = Do("tap Filtrar");
            Assert.Contains("listViewProdutos#1 Banana prata", tela);
            Assert.DoesNotContain("listViewProdutos#2", tela);

            Do("tap MostrarFiltrosCommand");
            tela = Do("tap LimparFiltro_Clicked");
            Assert.Contains("listViewProdutos#1 Banana prata", tela);
            Assert.Contains("listViewProdutos#2 Maçã gala", tela);

            // Filters combine. With the apple made a favourite, Promoção and Favoritos together
            // match nothing: the banana is on promotion but not a favourite, and the apple the
            // other way round.
            Do("tap \"listViewProdutos#2 FavoritarCommand\"", "tap MostrarFiltrosCommand", "check Promoção", "check Favoritos", "check Hortifrúti");
            Assert.Contains("list listViewProdutos: (empty)", Do("tap Filtrar"));
        }

        /// <summary>
        /// Counts one list's rows in the screen text, each a line starting with two spaces, the
        /// list name and '#'. "  list1#3 …" counts for list1 but not for list10, and an empty list
        /// gives 0.
        /// </summary>
        static int Itens(string tela, string lista) => tela.Split('\n').Count(l => l.StartsWith($"  {lista}#"));

        [Fact]
        public async Task OfertasListaAsPromocoesDaFilial()
        {
            await Entrar();
            Do("tap Comprar");
            var tela = Do("tap Ofertas");
            // The branch's promotions straight from the server, to compare with the tab in number
            // and in names.
            var ofertas = await Api.Ecommerce.ListaProdutosGetAsync(Ambiente.CdEmpresa, 1, new EcomFiltro { Promocao = true });
            Assert.All(ofertas, p => Assert.True(p.InPromocao));
            Assert.All(ofertas, p => Assert.Contains(p.NmProduto, tela));
            Assert.Equal(ofertas.Count, Itens(tela, "list1"));
            Assert.Contains("list1#1 1 | Banana prata", Do("tap \"list1#1 AdicionarProdutosCommand\""));
            // A row's add button puts one unit in the server cart at once.
            Assert.Equal(1, await Api.Ecommerce.QtdItensCarrinhoGetAsync());

            // Marking a favourite and filtering by promotion keeps the row count, as the tab lists
            // promotions only. Adding a category and tags then matches nothing.
            Do("tap \"list1#4 FavoritarCommand\"", "tap MostrarFiltrosCommand", "check Promoção");
            Assert.Equal(ofertas.Count, Itens(Do("tap Filtrar"), "list1"));
            Do("tap MostrarFiltrosCommand", "check Hortifrúti", "check \"Low Carb\"", "check \"Cacau Sul\"");
            Assert.Contains("list list1: (empty)", Do("tap Filtrar"));
        }

        [Fact]
        public async Task JaCompreiListaOQueOClienteJaPediu()
        {
            await Entrar();
            // Rice and milk go into the cart through the server and are ordered there, so the Já
            // Comprei list shows exactly those two products.
            await Ambiente.Colocar("arroz", 3);
            await Ambiente.Colocar("leite integral", 2);
            await Ambiente.Pedir(cdEndereco);
            Do("tap Comprar");
            var tela = Do("tap \"Já Comprei\"");
            Assert.Contains("Arroz branco tipo 1 5 kg", tela);
            Assert.Contains("Leite integral 1 L", tela);
            Assert.Equal(2, Itens(tela, "list1"));

            Do("tap MostrarFiltrosCommand", "check Promoção", "check \"Laticínios e frios\"", "check \"Sem Glúten\"");
            Assert.Contains("list list1: (empty)", Do("tap Filtrar"));
        }

        [Fact]
        public async Task FavoritoMarcadoNaListaApareceEmFavoritosESaiDeLa()
        {
            await Entrar();
            Do("tap Comprar");
            // Row 4 of the product list is the chocolate; marking it makes it the single
            // favourite.
            Do("tap \"listViewProdutos#4 FavoritarCommand\"");
            var tela = Do("tap Favoritos");
            Assert.Contains("list1#1 Chocolate 70% cacau 100 g", tela);
            Assert.Equal(1, Itens(tela, "list1"));

            // Unmarking it on the Favoritos list removes the row at once, and clearing the filters
            // does not bring it back. The server confirms that no favourites remain.
            Assert.Contains("list list1: (empty)", Do("tap \"list1#1 FavoritarCommand\""));
            Do("tap MostrarFiltrosCommand");
            Assert.Contains("list list1: (empty)", Do("tap LimparFiltro_Clicked"));
            Assert.Empty(await Api.Ecommerce.ListaProdutosGetAsync(Ambiente.CdEmpresa, 1, new EcomFiltro { Favorito = true }));

            // Two favourites marked from the Produtos list both appear in Favoritos.
            Do("tap Produtos", "tap \"listViewProdutos#1 FavoritarCommand\"", "tap \"listViewProdutos#4 FavoritarCommand\"");
            Assert.Equal(2, Itens(Do("tap Favoritos"), "list1"));
            Do("tap MostrarFiltrosCommand", "check Hortifrúti", "check \"Low Carb\"", "check \"Cacau Sul\"");
            Assert.Contains("list list1: (empty)", Do("tap Filtrar"));
        }

        [Fact]
        public async Task DetalheIncluiAlteraERemoveDoCarrinho()
        {
            await Entrar();
            Do("tap Comprar");
            var tela = Do("tap \"listViewProdutos#2 Arroz\"");
            Assert.StartsWith("== Produto ==", tela);
            Assert.Contains("Código: 7896000000059\nPreço:\nR$ 24,90\n", tela);
            Assert.Contains("CustomPickerQtd: 1 ", tela);
            // The add command raises the picker quantity to 2, so the total is 2 × R$ 24,90 = R$
            // 49,80.
            Assert.Contains("Total:\nR$ 49,80\n", Do("tap AdicionarProdutosCommand"));
            // ALTERAR saves the quantity to the cart and returns to the list, whose row now shows
            // it.
            Assert.Contains("listViewProdutos#2 2 | Arroz", Do("tap ALTERAR"));
            Assert.Equal(2, (await Api.Ecommerce.CarrinhoGetAsync()).Itens.Single().QtPedido);

            Do("tap \"listViewProdutos#2 Arroz\"");
            // A quantity chosen in the picker is saved the same way.
            Do("pick CustomPickerQtd 5");
            Do("tap ALTERAR");
            Assert.Equal(5, (await Api.Ecommerce.CarrinhoGetAsync()).Itens.Single().QtPedido);

            Do("tap \"listViewProdutos#2 Arroz\"");
            // Quantity 0 removes the item from the cart and leaves the page for the tabs.
            Do("pick CustomPickerQtd 0");
            Assert.StartsWith("== TabMainPage ==", Do("tap ALTERAR"));
            Assert.Empty((await Api.Ecommerce.CarrinhoGetAsync()).Itens);
        }

        [Fact]
        public async Task QuantidadeNaoPassaDe99NemDoDisponivel()
        {
            await Entrar();
            // The cart is filled through the server, not through the app, so that one more unit
            // added from the app must be refused.
            await Ambiente.Colocar("mineral", 99);
            await Ambiente.Colocar("ração", 15);
            await Ambiente.Colocar("alface", 20);
            Do("tap Comprar");
            Do("type \"Pesquise seu Produto\" mineral");
            Do("enter \"Pesquise seu Produto\"");
            // The water is already at 99, and one more is refused with an error.
            Assert.Contains("-- alert: Erro\nQuantidade do item pedido não pode ultrapassar 99.\n", Do("tap \"listViewProdutos#1 AdicionarProdutosCommand\""));
            Do("answer OK");

            Do("type \"Pesquise seu Produto\" ração");
            Do("enter \"Pesquise seu Produto\"");
            // The feed is refused for the stock available, from the list and from the detail page
            // alike.
            Assert.Contains("-- alert: Ops!\nQuantidade disponível: 15\n", Do("tap \"listViewProdutos#1 AdicionarProdutosCommand\""));
            Do("answer OK");
            Do("tap \"listViewProdutos#1 Ração\"");
            Assert.Contains("-- alert: Ops!\nQuantidade disponível: 15\n", Do("tap AdicionarProdutosCommand"));
            Do("answer OK");
            Do("back");

            Do("type \"Pesquise seu Produto\" iogurte");
            // A product with no stock is marked unavailable in the list and on its detail page.
            Assert.Contains("INDISPONÍVEL", Do("enter \"Pesquise seu Produto\""));
            Assert.Contains("[INDISPONÍVEL]", Do("tap \"listViewProdutos#1 Iogurte\""));
            Do("back");

            Do("tap Início");
            Do("tap \"list1#1 ClicouBannerCommand\"");
            // The banner's fourth product is refused above 20 units. The cart keeps its quantities
            // 99, 15 and 20 in the order they were added.
            Assert.Contains("-- alert: Erro\nQuantidade do item pedido não pode ultrapassar 20.\n", Do("tap \"#4 AdicionarProdutosCommand\""));
            Assert.Equal(new[] { 99m, 15m, 20m }, (await Api.Ecommerce.CarrinhoGetAsync()).Itens.Select(i => i.QtPedido));
        }
    }
}
