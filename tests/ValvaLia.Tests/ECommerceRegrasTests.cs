/*
 * Checks three rules of the shop by driving the app's view-models directly on the UI thread
 * through DeviceHost.Run, not through screen commands. The constructor resets the device host and
 * installs a blank Application. It then swaps Global's navigation and message services: dialogs
 * open as real alerts, read from DeviceHost.OpenRequest and answered with DeviceHost.Answer, while
 * navigation calls are only recorded by name in the Navegacao proxy. Each test reads its results
 * from Global state, the local user store, the open alert, the recorded navigation and the
 * server's cart through the Api client.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using eCommerce;
using eCommerce.ViewModel;
using eCommerce.ViewModel.Interface;
using Model;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace ValvaLia.Tests
{
    // The rules of 001's own classes (issue 5), through the view-models that use them, on the Forms stand-in's phone:
    // dialogs are the real MessageService's alerts; navigation is recorded.
    public class ECommerceRegrasTests : NovoAparelho
    {
        /// <summary>
        /// Becomes the INavigationService through DispatchProxy, so every interface call lands in
        /// Invoke. No page is ever pushed, and the tests check only which navigation methods were
        /// asked for, in call order.
        /// </summary>
        public class Navegacao : DispatchProxy
        {
            public readonly List<string> Chamadas = new List<string>();

            /// <summary>
            /// Records the method name and returns a completed task for each call, ignoring the
            /// arguments, so awaited navigation methods finish at once.
            /// </summary>
            protected override object Invoke(MethodInfo metodo, object[] args)
            {
                Chamadas.Add(metodo.Name);
                return Task.CompletedTask;
            }
        }

        readonly Navegacao navegacao;

        /// <summary>
        /// xUnit builds a new instance per test, so this setup runs before each one. The host is
        /// reset first so no page, alert or Application from an earlier test remains.
        /// Application.Current is created inside Run so the alerts below have a MainPage to show
        /// on.
        /// </summary>
        public ECommerceRegrasTests()
        {
            DeviceHost.Reset();
            DeviceHost.Run(() => new Application { MainPage = new ContentPage() });
            // DispatchProxy.Create returns the interface type; the cast through object reaches the
            // Navegacao instance behind it so its Chamadas list can be read later.
            var nav = DispatchProxy.Create<INavigationService, Navegacao>();
            navegacao = (Navegacao)(object)nav;
            Global.NavigationService = nav;
            Global.MessageService = new eCommerce.Views.Implementacao.MessageService();
            // The company code comes from the same Ambiente that the server calls use, so the
            // view-models and the Api calls name one company.
            Global.CdEmpresa = Ambiente.CdEmpresa;
        }

        [Fact]
        public void SenhaErradaMostraAMensagemDoServidorENaoGuardaUsuario()
        {
            // A fresh local user store for this test, so the CPF check below sees only what this
            // login wrote.
            Util.Global.IUsuario = new eCommerce.Dal.UsuarioLocal();
            var login = DeviceHost.Run(() => new LoginViewModel(Ambiente.CdEmpresa));
            // A successful login with a formatted CPF comes first: the store must hold it as bare
            // digits, which proves a user was saved before the wrong password is tried.
            login.Email = "529.982.247-25";
            login.Senha = "1234";
            DeviceHost.Run(() => login.LoginCommand.Execute(null));
            Assert.Equal("52998224725", Util.Global.IUsuario.BuscarUsuarioLocal()?.Cpf);

            // A new view-model for the second attempt, so no field of the first login carries
            // over. The failed login must leave both the local store and UsuarioGlobal empty, so
            // the user saved above is gone, not merely kept.
            login = DeviceHost.Run(() => new LoginViewModel(Ambiente.CdEmpresa));
            login.Email = "maria@valvalia.com.br";
            login.Senha = "4321";
            DeviceHost.Run(() => login.LoginCommand.Execute(null));

            // Execute returns with the alert still open; its title and text are read before
            // answering OK releases it.
            var alerta = DeviceHost.OpenRequest;
            Assert.Equal("Erro", alerta.Title);
            Assert.Equal("E-mail/CPF ou senha inválidos", alerta.Message);
            DeviceHost.Answer("OK");
            Assert.Null(Util.Global.IUsuario.BuscarUsuarioLocal());
            Assert.Null(Global.UsuarioGlobal);
        }

        [Fact]
        public async Task EntregaExpressaSoAceitaProdutosDeEntregaExpressa()
        {
            // A new customer with a second address; Single fails the test unless the server lists
            // that address with EntregaExpressa set.
            await Ambiente.NovoCliente();
            var endereco = await Ambiente.NovoEndereco("Trabalho", "05422-030", "Pinheiros", "Rua dos Pinheiros");
            var expressa = (await Api.Endereco.EnderecosGetAsync()).Single(e => e.CdEndereco == endereco.CdEndereco && e.EntregaExpressa);
            // The server cart and Global.EcomEndereco both have to name this express address
            // before the product view-model is built and loaded.
            await Api.Ecommerce.IniciarCarrinhoPostAsync(new EcomPedidoInfo { CdClienteEndereco = endereco.CdEndereco, CdFilialEcom = expressa.CdFilialEcom, RetiraNaLoja = false, EntregaExpressa = true });
            Global.EcomEndereco = expressa;

            var produtos = DeviceHost.Run(() => new ProdutoViewModel(false));
            DeviceHost.Run(() => produtos.LoadCommand.Execute(null));
            // inPermiteAdicionarRemoverProduto is set per product by the load: rice must come back
            // locked and chocolate unlocked.
            var arroz = produtos.ListaProdutosFiltrada.Single(p => p.NmProduto.StartsWith("Arroz"));
            var chocolate = produtos.ListaProdutosFiltrada.Single(p => p.NmProduto.StartsWith("Chocolate"));
            Assert.False(arroz.inPermiteAdicionarRemoverProduto);
            Assert.True(chocolate.inPermiteAdicionarRemoverProduto);

            // Adding the locked product must do nothing: no alert opens and the server cart still
            // counts zero items.
            DeviceHost.Run(() => produtos.AdicionarProdutosCommand.Execute(arroz));
            Assert.Null(DeviceHost.OpenRequest);
            Assert.Equal(0, await Api.Ecommerce.QtdItensCarrinhoGetAsync());

            // The unlocked product goes through, and the cart then holds exactly that one product
            // code.
            DeviceHost.Run(() => produtos.AdicionarProdutosCommand.Execute(chocolate));
            var carrinho = await Api.Ecommerce.CarrinhoGetAsync();
            Assert.Equal(new[] { chocolate.CdProduto }, carrinho.Itens.Select(i => i.CdProduto));
        }

        [Fact]
        public void ConvidadoEParadoEConvidadoAEntrar()
        {
            // Entering as guest must mark UsuarioGlobal as a guest and make exactly one navigation
            // call, to the main tabs.
            var login = DeviceHost.Run(() => new LoginViewModel(Ambiente.CdEmpresa));
            DeviceHost.Run(() => login.ConvidadoLoginCommand.Execute(null));
            Assert.True(Global.UsuarioGlobal.IsConvidado);
            Assert.Equal(new[] { "NavigateToTabMainPage" }, navegacao.Chamadas);

            var produtos = DeviceHost.Run(() => new ProdutoViewModel(true));
            // The product is built by hand with stock 10 and adding allowed, so nothing but the
            // guest rule can stop the add.
            var cafe = new EcomProduto { CdProduto = 7896000000097, NmProduto = "Café torrado e moído 500 g", qtDisponivel = 10, inPermiteAdicionarRemoverProduto = true };
            DeviceHost.Run(() => produtos.AdicionarProdutosCommand.Execute(cafe));

            // As guest, adding opens a Sim/Não alert. Sim must leave the product's cart quantity
            // at 0 and make NavigateToLogin the last navigation call.
            var alerta = DeviceHost.OpenRequest;
            Assert.Equal("Convidado", alerta.Title);
            Assert.Equal(new[] { "Sim", "Não" }, alerta.Buttons);
            DeviceHost.Answer("Sim");
            Assert.Equal(0, cafe.QtCarrinho);
            Assert.Equal("NavigateToLogin", navegacao.Chamadas.Last());
        }
    }
}
