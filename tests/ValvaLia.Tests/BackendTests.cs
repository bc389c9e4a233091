using System;
using System.Linq;
using System.Threading.Tasks;
using Model;
using Xunit;

namespace ValvaLia.Tests
{
    // The backend stand-in through the app's Api classes (issue 3).
    public class LoginTests
    {
        static readonly Guid Maria = Guid.Parse("2b1f7c3a-5d6e-4f80-9a1b-000000000001");

        [Fact]
        public async Task PorEmail() => Assert.Equal(Maria, (await Ambiente.Logar("maria@valvalia.com.br", "1234")).CdCliente);

        [Fact]
        public async Task PorCpf() => Assert.Equal(Maria, (await Ambiente.Logar("529.982.247-25", "1234")).CdCliente);

        [Fact]
        public async Task SenhaErradaTrazAMensagemDoServidor()
        {
            var erro = await Assert.ThrowsAsync<Exception>(() => Ambiente.Logar("maria@valvalia.com.br", "4321"));
            Assert.Equal("E-mail/CPF ou senha inválidos", erro.Message);
        }
    }

    public class CompraTests
    {
        // A new customer with an address served by branch 1 and an open cart there.
        static async Task<int> ClienteComCarrinho()
        {
            await Ambiente.NovoCliente();
            return await Ambiente.CarrinhoEmCasa();
        }

        static async Task<EcomProduto> Produto(string nome)
        {
            return (await Api.Ecommerce.ListaProdutosGetAsync(Ambiente.CdEmpresa, 1, new EcomFiltro { Produto = nome })).First();
        }

        static decimal Preco(EcomProduto p) => p.PrecoPromocao ?? p.Preco;

        [Fact]
        public async Task TotalDoCarrinhoAcompanhaIncluirAlterarERemover()
        {
            await ClienteComCarrinho();
            var arroz = await Produto("arroz");
            var banana = await Produto("banana");
            arroz.QtdInteira = 1;
            await Api.Ecommerce.EnviarProdutoPostAsync(arroz, 1);
            await Api.Ecommerce.EnviarProdutoPostAsync(arroz, 1);
            banana.QtdInteira = 3;
            await Api.Ecommerce.EnviarProdutoPostAsync(banana, 1);
            await Confere(2 * Preco(arroz) + 1.5m * Preco(banana), 2);

            arroz.QtdInteira = 1;
            await Api.Ecommerce.AlterarProdutoPutAsync(arroz);
            await Confere(Preco(arroz) + 1.5m * Preco(banana), 2);

            await Api.Ecommerce.RemoverProdutoPutAsync(banana.CdProduto);
            await Confere(Preco(arroz), 1);
        }

        static async Task Confere(decimal valor, int itens)
        {
            var carrinho = await Api.Ecommerce.CarrinhoGetAsync();
            Assert.Equal(valor, carrinho.Valor);
            Assert.Equal(itens, carrinho.Itens.Count);
            Assert.Equal(carrinho.Valor + carrinho.VlFrete - carrinho.VlTotalDescontos, await Api.Ecommerce.CarrinhoValorTotalGetAsync());
            Assert.Equal(itens, await Api.Ecommerce.QtdItensCarrinhoGetAsync());
        }

        [Fact]
        public async Task PedidoDoCarrinhoApareceNosPedidosESomaPontos()
        {
            var cdEndereco = await ClienteComCarrinho();
            await Ambiente.Colocar("arroz", 3);
            var carrinho = await Api.Ecommerce.CarrinhoGetAsync();

            await Ambiente.Pedir(cdEndereco);

            var pedido = Assert.Single(await Api.Ecommerce.ListaPedidosComItensGetAsync(1, 5));
            Assert.Equal(carrinho.CdPedido, pedido.CdPedido);
            Assert.Equal("Recebido", pedido.Status);
            Assert.Equal(3, pedido.Itens.Single().QtPedido);
            Assert.True(carrinho.QtPontos > 0);
            Assert.Equal(carrinho.QtPontos, await Api.Usuario.UsuarioSaldoGetAsync());
            Assert.Equal(0, await Api.Ecommerce.QtdItensCarrinhoGetAsync());
        }
    }

    public class ClubeTests
    {
        [Fact]
        public async Task TrocaDeBrindeSemPontosSuficientesERecusada()
        {
            await Ambiente.NovoCliente();
            var brinde = (await Api.Brindes.ListaBrindes_v2_GetAsync(Ambiente.CdEmpresa, 1, 10)).First();
            var erro = await Assert.ThrowsAsync<Exception>(() => Api.Brindes.ResgataBrindesGetAsync(brinde.Codigo));
            Assert.Contains("insuficiente", erro.Message);
            Assert.Equal(0, await Api.Usuario.UsuarioSaldoGetAsync());
            Assert.Empty(await Api.Brindes.ListaBrindesClienteGetAsync(1, 10));
        }
    }
}
