/*
 * Wraps the shop's HTTP routes for catalogue, favourites, cart, orders, payment, delivery windows,
 * coupons, benefits, freight, menus and branches as static async calls. Every method follows the
 * same path: it builds a relative route from its arguments, serializes any body to JSON with
 * Newtonsoft, creates a new Servico and awaits one verb method (GetAsync, GetItemAsync, PostAsync,
 * PutAsync or DeleteAsync), returning what that call yields. The class has no fields, so calls
 * share no state here and can be made in any order. Cart and order calls carry no cart or customer
 * id in their routes, and exceptions from serialization or from Servico reach the caller.
 */
using System;
using System.Collections.Generic;
using Model;
using Util;
using Newtonsoft.Json;
using System.Threading.Tasks;

using System.Net.Http;

namespace Api
{
    /// <summary>
    /// The type argument handed to Servico decides how each reply is read: GetAsync&lt;T&gt; yields
    /// a List&lt;T&gt; and GetItemAsync&lt;T&gt; a single T, as the return types of these methods
    /// show.
    /// </summary>
    public class Ecommerce
    {

        /// <summary>
        /// The filter travels as the JSON body of a POST rather than in the query string. With
        /// NullValueHandling.Ignore, any filter property left null is dropped from the body instead
        /// of being written as null. For example, cdEmpresa 1 and cdFilial 3 give
        /// v2/shop/produto/empresa/1/filial/3/GetProdutos.
        /// </summary>
        public static async Task<List<EcomProduto>> ListaProdutosGetAsync(int cdEmpresa, int cdFilial, EcomFiltro filtro)
        {
            try
            {
                string caminho = $"v2/shop/produto/empresa/{cdEmpresa}/filial/{cdFilial}/GetProdutos";
                var json = JsonConvert.SerializeObject(filtro,
                    new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                Servico servico = new Servico();
                return await servico.PostAsync<List<EcomProduto>>(caminho, json);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// POST with no body: the company and product ids travel only in the route, and the bool
        /// the server answers with is returned.
        /// </summary>
        public static async Task<bool> IncluirFavoritoPostAsync(int cdEmpresa, long cdProduto)
        {
            try
            {
                string caminho = $"/v2/crm/favoritos/empresa/{cdEmpresa}/PostFavorito/{cdProduto}";

                Servico servico = new Servico();
                return await servico.PostAsync<bool>(caminho);               
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Counterpart of IncluirFavoritoPostAsync, with the same ids in the route but the DELETE
        /// verb, and also returning a bool.
        /// </summary>
        public static async Task<bool> ExcluirFavoritoDeleteAsync(int cdEmpresa, long cdProduto)
        {
            try
            {
                string caminho = $"/v2/crm/favoritos/empresa/{cdEmpresa}/DeleteFavorito/{cdProduto}";

                Servico servico = new Servico();
                return await servico.DeleteAsync<bool>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        

        /// <summary>
        /// Takes no arguments, so the route is fixed; the count is read as a single int through
        /// GetItemAsync.
        /// </summary>
        public static async Task<int> QtdItensCarrinhoGetAsync()
        {
            try
            {
                string caminho = $"shop/cesta/GetQtdItens";
                Servico servico = new Servico();
                return await servico.GetItemAsync<int>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reads the cart total as one decimal from the same unversioned shop/cesta prefix as the
        /// item count.
        /// </summary>
        public static async Task<Decimal> CarrinhoValorTotalGetAsync()
        {
            try
            {
                string caminho = $"shop/cesta/GetValorTotal";
                Servico servico = new Servico();
                return await servico.GetItemAsync<Decimal>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Fetches the whole cart as a single EcomPedido from the v2 route.
        /// </summary>
        public static async Task<EcomPedido> CarrinhoGetAsync()
        {
            try
            {
                string caminho = $"v2/shop/cesta/getcesta";
                Servico servico = new Servico();
                return await servico.GetItemAsync<EcomPedido>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Unversioned and unpaged list of orders; ListaPedidosComItensGetAsync is the paged v2
        /// form.
        /// </summary>
        public static async Task<List<EcomPedido>> ListaPedidosGetAsync()
        {
            try
            {
                string caminho = $"shop/pedido/GetPedidos";
                Servico servico = new Servico();
                return await servico.GetAsync<EcomPedido>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task<List<EcomPedido>> ListaPedidosComItensGetAsync(int pagina, int qtdePorPagina)
        {
            try
            {
                // Paging goes in the query string, so pagina 2 and qtdePorPagina 10 give
                // ?Pagina=2&quantidadePorpagina=10. The values are passed through with no range
                // check, so zero or negative numbers reach the server as written.
                string caminho = $"v2/shop/pedido/GetPedidos?Pagina={pagina}&quantidadePorpagina={qtdePorPagina}";
                Servico servico = new Servico();
                return await servico.GetAsync<EcomPedido>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Items of one order come back as EcomProduto elements. In this route the order id comes
        /// before the company id, the reverse of most routes here.
        /// </summary>
        public static async Task<List<EcomProduto>> ListaPedidoItensGetAsync(int cdEmpresa, int cdPedido)
        {
            try
            {
                string caminho = $"shop/pedido/{cdPedido}/empresa/{cdEmpresa}/GetItens";
                Servico servico = new Servico();
                return await servico.GetAsync<EcomProduto>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The whole item is serialized with default settings, so null properties are written as
        /// null. The branch id comes from the argument, not from the item, and the reply is read as
        /// a bare decimal.
        /// </summary>
        public static async Task<decimal> EnviarProdutoPostAsync(EcomProduto item, int cdFilialEcom)
        {
            try
            {
                var json = JsonConvert.SerializeObject(item);
                string caminho = $"shop/cesta/filial/{cdFilialEcom}/PostItem";
                Servico servico = new Servico();
                return await servico.PostAsync<decimal>(caminho, json);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Unlike EnviarProdutoPostAsync, the route carries no branch, so only the serialized item
        /// tells the server which line to change.
        /// </summary>
        public static async Task<decimal> AlterarProdutoPutAsync(EcomProduto item)
        {
            try
            {
                var json = JsonConvert.SerializeObject(item);
                string caminho = $"v2/shop/cesta/PutItem";
                Servico servico = new Servico();
                return await servico.PutAsync<decimal>(caminho, json);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Issues a DELETE with no body; only the product id in the route selects the line to
        /// remove, and the reply is read as a decimal.
        /// </summary>
        public static async Task<decimal> RemoverProdutoPutAsync(long cdProduto)
        {
            try
            {
                string caminho = $"v2/shop/cesta/produto/{cdProduto}/DeleteItem";
                Servico servico = new Servico();
                return await servico.DeleteAsync<decimal>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Empties the cart with a bodyless DELETE and returns the server's reply as a string.
        /// </summary>
        public static async Task<string> LimparCarrinhoDeleteAsync()
        {
            try
            {
                string caminho = $"shop/cesta/DeleteCesta";
                Servico servico = new Servico();
                return await servico.DeleteAsync<string>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task<string> EfetuarPedidoComInfoPostAsync(EcomPedidoInfo pedido)
        {
            try
            {
                // Null properties of the order info are left out of the JSON before it is posted.
                var json = JsonConvert.SerializeObject(pedido,
                new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                Servico servico = new Servico();
                string caminho = $"shop/cesta/PostPedidoComInfo";
                return await servico.PostAsync<string>(caminho, json);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Same body rules as EfetuarPedidoComInfoPostAsync, but posts to the v2 PostCesta route.
        /// </summary>
        public static async Task<string> IniciarCarrinhoPostAsync(EcomPedidoInfo pedido)
        {
            try
            {
                var json = JsonConvert.SerializeObject(pedido,
                new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                Servico servico = new Servico();
                string caminho = $"v2/shop/cesta/PostCesta";
                return await servico.PostAsync<string>(caminho, json);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Issues a GET through GetItemAsync, not a POST, and returns the answer as a string.
        /// </summary>
        public static async Task<string> PodeIniciarCarrinhoPostAsync()
        {
            try
            {
                Servico servico = new Servico();
                string caminho = $"v2/shop/cesta/GetPodeIniciarCarrinho";
                return await servico.GetItemAsync<string>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Updates the cart header with PUT; null fields of the order info are left out of the
        /// body.
        /// </summary>
        public static async Task<string> AlterarCarrinhoPutAsync(EcomPedidoInfo pedido)
        {
            try
            {
                var json = JsonConvert.SerializeObject(pedido,
                new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                Servico servico = new Servico();
                string caminho = $"v2/shop/cesta/PutCesta";
                return await servico.PutAsync<string>(caminho, json);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The card data is serialized with null fields omitted and posted to the card route of the
        /// given branch.
        /// </summary>
        public static async Task<string> CartaoPostAsync(int cdFilialEcom, EcomPgto cartao)
        {
            try
            {
                var json = JsonConvert.SerializeObject(cartao,
                new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                string caminho = $"shop/pagamento/cartao/filial/{cdFilialEcom}/PostCartao";
                Servico servico = new Servico();
                return await servico.PostAsync<string>(caminho, json);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Lists the payment options of one branch. The transfers variant below differs only in its
        /// route suffix.
        /// </summary>
        public static async Task<List<EcomPgto>> ListaPagamentosGetAsync(int cdFilialEcom)
        {
            try
            {
                string caminho = $"shop/pedido/filial/{cdFilialEcom}/GetPagamentos";
                Servico servico = new Servico();
                return await servico.GetAsync<EcomPgto>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Same shape as ListaPagamentosGetAsync, with elements read as EcomPgto from the
        /// GetPagamentosTransferencias route.
        /// </summary>
        public static async Task<List<EcomPgto>> ListaPagamentosTransferenciasGetAsync(int cdFilialEcom)
        {
            try
            {
                string caminho = $"shop/pedido/filial/{cdFilialEcom}/GetPagamentosTransferencias";
                Servico servico = new Servico();
                return await servico.GetAsync<EcomPgto>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Card transactions are serialized with default settings, so nulls are written out, while
        /// the PIX variant below leaves them out. Both read the reply into an EcomTransacao.
        /// </summary>
        public static async Task<EcomTransacao> EnviaTransacaoPostAsync(int cdFilialEcom, EcomTransacao transacao)
        {
            try
            {
                var json = JsonConvert.SerializeObject(transacao);
                string caminho = $"shop/pagamento/cartao/filial/{cdFilialEcom}/PostTransacao";
                Servico servico = new Servico();
                return await servico.PostAsync<EcomTransacao>(caminho, json);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Posts to the pix route of the branch instead of the card route, with null fields omitted
        /// from the body.
        /// </summary>
        public static async Task<EcomTransacao> EnviaTransacaoPixPostAsync(int cdFilialEcom, EcomTransacao transacao)
        {
            try
            {
                var caminho = $"shop/pagamento/pix/filial/{cdFilialEcom}/PostTransacao";
                var json = JsonConvert.SerializeObject(transacao,
                new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                Servico servico = new Servico();
                return await servico.PostAsync<EcomTransacao>(caminho, json);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// GET keyed by branch and order; the reply is read as a single TransacaoPIX.
        /// </summary>
        public static async Task<TransacaoPIX> ConfirmaPagamentoPixEfetivado(int cdfilial, int cdPedido)
        {
            try
            {
                string caminho = $"shop/pagamento/pix/filial/{cdfilial}/pedido/{cdPedido}/GetPagamentoEfetivado";
                Servico servico = new Servico();
                return await servico.GetItemAsync<TransacaoPIX>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task<string> CancelaPedidoPixPutAsync(int cdPedido)
        {
            try
            {
                string caminho = $"v2/shop/pedido/{cdPedido}/PutCancelaPedidoPIX";
                Servico servico = new Servico();
                // The PUT body is an empty string, so the order id in the route is all the server
                // receives.
                return await servico.PutAsync<string>(caminho, "");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Unlike most methods here, this one has no try/catch block.
        /// </summary>
        public static async Task<List<EcomEntrega>> ListaJanelasEntregaGetAsync(int cdFilialEcom, int? cdEndereco)
        {
            // A missing address becomes the literal segment null: cdEndereco 15 gives
            // .../endereco/15/..., while no value gives .../endereco/null/....
            var endereco = cdEndereco?.ToString() ?? "null";
            var caminho = $"shop/pedido/filial/{cdFilialEcom}/endereco/{endereco}/GetEnderecoJanelas";
            Servico servico = new Servico();
            return await servico.GetAsync<EcomEntrega>(caminho);
        }
        
        /// <summary>
        /// Uses the same null-address rule as ListaJanelasEntregaGetAsync, but calls the v2
        /// GetEnderecoJanelasPorDia route and reads EcomJanelaDeEntrega elements. It also has no
        /// try/catch.
        /// </summary>
        public static async Task<List<EcomJanelaDeEntrega>> ListaJanelasEntrega_v2_GetAsync(int cdFilialEcom, int? cdEndereco)
        {
            var endereco = cdEndereco?.ToString() ?? "null";
            var caminho = $"v2/shop/pedido/filial/{cdFilialEcom}/endereco/{endereco}/GetEnderecoJanelasPorDia";
            Servico servico = new Servico();
            return await servico.GetAsync<EcomJanelaDeEntrega>(caminho);
        }

        /// <summary>
        /// The bin string is placed in the route unchanged, with no escaping, so it must already be
        /// a valid path segment.
        /// </summary>
        public static async Task<EcomPgto> ConsultaBinGetAsync(int cdFilialEcom, string bin)
        {
            try
            {
                string caminho = $"shop/pagamento/cartao/filial/{cdFilialEcom}/CodBin/{bin}";
                Servico servico = new Servico();
                return await servico.GetItemAsync<EcomPgto>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Lists the saved cards; no id is passed, only the fixed route.
        /// </summary>
        public static async Task<List<Cartao>> ListaCartoesGetAsync()
        {
            try
            {
                string caminho = $"shop/pagamento/cartao/GetCartoes";
                Servico servico = new Servico();
                return await servico.GetAsync<Cartao>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// A DELETE that carries the card as a JSON body with nulls omitted. The List&lt;Cartao&gt;
        /// the call is typed to return is discarded, so callers get no result back.
        /// </summary>
        public static async Task ExcluirCartaoDeleteAsync(Cartao cartao)
        {
            try
            {
                var json = JsonConvert.SerializeObject(cartao,
                    new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                string caminho = $"shop/pagamento/cartao/DeleteCartao";
                Servico servico = new Servico();
                await servico.DeleteAsync<List<Cartao>>(caminho, json);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Offers for a whole company. The overload that also takes cdFilial adds a filial segment
        /// to the route.
        /// </summary>
        public static async Task<List<EcomProduto>> ListaOfertasDaTVGetAsync(int cdEmpresa)
        {
            try
            {
                string caminho = $"v2/shop/oferta/empresa/{cdEmpresa}/GetProdutos";
                Servico servico = new Servico();
                return await servico.GetAsync<EcomProduto>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Same as the company-wide overload, with /filial/{cdFilial} inserted after the company
        /// segment.
        /// </summary>
        public static async Task<List<EcomProduto>> ListaOfertasDaTVGetAsync(int cdEmpresa, int cdFilial)
        {
            try
            {
                string caminho = $"v2/shop/oferta/empresa/{cdEmpresa}/filial/{cdFilial}/GetProdutos";
                Servico servico = new Servico();
                return await servico.GetAsync<EcomProduto>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Lists coupon offers for a company as EcomProduto elements from the ofertacupom route.
        /// </summary>
        public static async Task<List<EcomProduto>> ListaCuponsParaLojaGetAsync(int cdEmpresa)
        {
            try
            {
                string caminho = $"v2/shop/ofertacupom/empresa/{cdEmpresa}/GetProdutos";
                Servico servico = new Servico();
                return await servico.GetAsync<EcomProduto>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task<string> AtivarCupomPraLojaPutAsync(long cdOferta, long cdProduto, int cdEmpresa)
        {
            try
            {
                // A bodyless PUT; the product id is placed in the segment after EAN, between the
                // offer id and the company id.
                string caminho = $"v2/shop/ofertacupom/{cdOferta}/EAN/{cdProduto}/empresa/{cdEmpresa}/PutAtivar";
                Servico servico = new Servico();
                return await servico.PutAsync<string>(caminho, "");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// This route begins with a slash, unlike most routes here, and returns the active top-menu
        /// entries as EcomSiteMenu.
        /// </summary>
        public static async Task<List<EcomSiteMenu>> MenuTopoAtivosGetAsync(int cdEmpresa)
        {
            try
            {
                string caminho = $"/shop/menu/empresa/{cdEmpresa}/GetMenusTopoAtivos";
                Servico servico = new Servico();
                return await servico.GetAsync<EcomSiteMenu>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Footer menus are read as EmpresaSiteMenu rather than EcomSiteMenu, also from a route
        /// that begins with a slash.
        /// </summary>
        public static async Task<List<EmpresaSiteMenu>> MenuRodapeAtivosGetAsync(int cdEmpresa)
        {
            try
            {
                string caminho = $"/shop/menuRodape/empresa/{cdEmpresa}/GetMenusRodapeAtivos";
                Servico servico = new Servico();
                return await servico.GetAsync<EmpresaSiteMenu>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        
        /// <summary>
        /// Returns the content of one footer option as a single string read through GetItemAsync.
        /// </summary>
        public static async Task<string> MenusRodapeOpcaoHtmlGetAsync(int cdEmpresa, int cdOpcao)
        {
            try
            {
                string caminho = $"/shop/menuRodape/empresa/{cdEmpresa}/opcao/{cdOpcao}/GetMenusRodapeOpcaoHtml";
                Servico servico = new Servico();
                return await servico.GetItemAsync<string>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task<EcomPedido> CupomPromocaoPostAsync(int cdEmpresa, int cdPedido, string txCupom)
        {
            try
            {
                // The coupon text is put into the route as given, with no escaping, and the POST
                // has no body. The reply is read as the updated EcomPedido.
                string caminho = $"v2/shop/cesta/empresa/{cdEmpresa}/pedido/{cdPedido}/cupom/{txCupom}/PostCupomPromocao";
                Servico servico = new Servico();
                return await servico.PostAsync<EcomPedido>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Removes the applied coupon. No coupon text is needed, only the company and order ids;
        /// the reply is again read as an EcomPedido.
        /// </summary>
        public static async Task<EcomPedido> CupomPromocaoDeleteAsync(int cdEmpresa, int cdPedido)
        {
            try
            {
                string caminho = $"v2/shop/cesta/empresa/{cdEmpresa}/pedido/{cdPedido}/DeleteCupomPromocao";
                Servico servico = new Servico();
                return await servico.DeleteAsync<EcomPedido>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task<CarrinhoValorQuantidade> EnviarProdutoV3PostAsync(EcomProduto item)
        {
            try
            {
                var json = JsonConvert.SerializeObject(item);
                // The branch comes from item.CdFilialEcom, so item must not be null. The v3 route
                // answers with a CarrinhoValorQuantidade instead of the bare decimal of the v2
                // call.
                string caminho = $"v3/shop/cesta/filial/{item.CdFilialEcom}/PostItem";
                Servico servico = new Servico();
                return await servico.PostAsync<CarrinhoValorQuantidade>(caminho, json);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The v3 counterpart of AlterarProdutoPutAsync: same default serialization and bodyless
        /// route, with a CarrinhoValorQuantidade result.
        /// </summary>
        public static async Task<CarrinhoValorQuantidade> AlterarProdutoV3PutAsync(EcomProduto item)
        {
            try
            {
                var json = JsonConvert.SerializeObject(item);
                string caminho = $"v3/shop/cesta/PutItem";
                Servico servico = new Servico();
                return await servico.PutAsync<CarrinhoValorQuantidade>(caminho, json);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The v3 counterpart of RemoverProdutoPutAsync, also a DELETE with the product id in the
        /// route.
        /// </summary>
        public static async Task<CarrinhoValorQuantidade> RemoverProdutoV3PutAsync(long cdProduto)
        {
            try
            {
                string caminho = $"v3/shop/cesta/produto/{cdProduto}/DeleteItem";
                Servico servico = new Servico();
                return await servico.DeleteAsync<CarrinhoValorQuantidade>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        
        /// <summary>
        /// Reads the benefits for a branch as one EcomBeneficioCliente, the same type that
        /// CalculaBeneficiosPostAsync takes as input.
        /// </summary>
        public static async Task<EcomBeneficioCliente> BeneficiosClienteGetAsync(int cdFilialEcom)
        {
            try
            {
                string caminho = $"v2/crm/descontos/filial/{cdFilialEcom}/GetBeneficiosCliente";
                Servico servico = new Servico();
                return await servico.GetItemAsync<EcomBeneficioCliente>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task<EcomBeneficio> CalculaBeneficiosPostAsync(EcomBeneficioCliente ecomBeneficioCliente)
        {
            try
            {
                // The EcomBeneficioCliente is posted with nulls omitted, and the reply is read as
                // an EcomBeneficio.
                var json = JsonConvert.SerializeObject(ecomBeneficioCliente,
                new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                string caminho = $"v2/shop/cesta/PostCalculaBeneficios";
                Servico servico = new Servico();
                return await servico.PostAsync<EcomBeneficio>(caminho, json);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Lists the freight options for one order of a company.
        /// </summary>
        public static async Task<List<Frete>> ListaFreteGetAsync(int cdEmpresa, int cdPedido)
        {
            try
            {
                string caminho = $"shop/frete/empresa/{cdEmpresa}/pedido/{cdPedido}/GetFretes";
                Servico servico = new Servico();
                return await servico.GetAsync<Frete>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task<EcomTransportadora> SalvaTaxaFretePostAsync(int cdEmpresa, int cdPedido, EcomTransportadora transportadora)
        {
            try
            {
                // The transporter is serialized with default settings and posted to a v3 route
                // keyed by company and order. The reply is read as an EcomTransportadora.
                var json = JsonConvert.SerializeObject(transportadora);
                string caminho = $"v3/shop/cesta/empresa/{cdEmpresa}/pedido/{cdPedido}/PostTransportadora";
                Servico servico = new Servico();
                return await servico.PostAsync<EcomTransportadora>(caminho, json);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task<List<PagamentoParcela>> PagamentoParcelas(int cdFilialEcom, int cdFormaPagamento, decimal valorCompra)
        {
            try
            {
                // Decimal interpolation uses the current culture, so a comma culture writes
                // 1234,56; replacing commas with dots gives ValorCompra=1234.56 under any culture.
                // Default decimal formatting adds no group separators, so only the decimal comma
                // is affected.
                var valorFormatado = $"{valorCompra}".Replace(",", ".");
                string caminho = $"shop/filial/{cdFilialEcom}/pagamento/{cdFormaPagamento}/GetParcelamento?ValorCompra={valorFormatado}";
                Servico servico = new Servico();
                return await servico.GetAsync<PagamentoParcela>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reads the product feed of one company branch as ProdutoXML elements.
        /// </summary>
        public static async Task<List<ProdutoXML>> ListaProdutosXML(int cdEmpresa, int cdFilialEcom)
        {
            try
            {
                string caminho = $"v2/shop/produto/empresa/{cdEmpresa}/filial/{cdFilialEcom}/GetProdutosXML";
                Servico servico = new Servico();
                return await servico.GetAsync<ProdutoXML>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task<List<Filial>> ListaFiliaisTodasGetAsync(int cdEmpresa)
        {
            try
            {
                // This route begins with a slash and sits outside the shop prefix. It lists every
                // branch returned for the company.
                string caminho = $"/filiais/empresa/{cdEmpresa}/GetFiliaisTodas";
                Servico servico = new Servico();
                return await servico.GetAsync<Filial>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Lists the orders offered for rating as EcomPedidoPesquisa elements; no id is passed.
        /// </summary>
        public static async Task<List<EcomPedidoPesquisa>> PedidoParaAvaliacaoGetAsync()
        {
            try
            {
                string caminho = $"shop/pedido/GetPedidoParaAvaliacao";
                Servico servico = new Servico();
                return await servico.GetAsync<EcomPedidoPesquisa>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task<string> AvaliacaoPedidoPutAsync(List<EcomPedidoPesquisa> pesquisa)
        {
            try
            {
                // The whole list of answers is sent in a single PUT body, serialized with default
                // settings.
                var json = JsonConvert.SerializeObject(pesquisa);
                string caminho = $"shop/pedido/PutAvaliaPedido";
                Servico servico = new Servico();
                return await servico.PutAsync<string>(caminho, json);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task<string> ComprarDeNovoPostAsync(bool mantemItens, int cdEndereco, object pedido)
        {
            try
            {
                // The bool is interpolated with bool.ToString, so the route reads mantemItens/True
                // or mantemItens/False. The pedido argument is typed object, so any shape can be
                // sent, with nulls omitted.
                string caminho = $"v2/shop/cesta/endereco/{cdEndereco}/mantemItens/{mantemItens}/PostCriaNovoCarrinho";
                var json = JsonConvert.SerializeObject(pedido,
                new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                Servico servico = new Servico();
                return await servico.PostAsync<string>(caminho, json);                                  
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }

    
}
