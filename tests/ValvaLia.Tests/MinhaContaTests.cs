/*
 * Covers the account area reached from Mais: orders, buying again, rating, addresses, cards,
 * stores, information pages and notifications. The constructor moves each new phone past the
 * tutorial, so every test begins at Login. EntrarComoNovoCliente creates a customer, lets an
 * optional step prepare server data for that customer, logs in through the screen and checks that
 * the main tabs opened. Tests then drive the screen with Do commands, compare the rendered text,
 * and check the server's side through the Api client. Abertos pulls the app's opened links out of
 * the screen's '(opens ...)' lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using eCommerce;
using Model;
using Xamarin.Forms.Internals;
using Xunit;

namespace ValvaLia.Tests
{
    // Issue 12: my orders, buy again, rating, my addresses, my cards, stores, information pages and notifications,
    // run with the device's commands on a new phone each test (past the tutorial, at the Login page).
    public class MinhaContaTests : NovoAparelho
    {
        public MinhaContaTests()
        {
            // xUnit builds a new instance per test, so each test gets its own phone already past
            // the tutorial.
            PassarDoTutorial();
        }

        // A new customer logged in on the phone with his CPF and password 2468; returns the main tabs' screen.
        async Task<string> EntrarComoNovoCliente(Func<Task> preparar = null)
        {
            var usuario = await Ambiente.NovoCliente();
            // preparar runs after the customer exists and before the phone logs in, so the orders,
            // addresses or cards it creates are on the server when the first screens load.
            if (preparar != null)
                await preparar();
            var tela = EntrarNoLogin(usuario.Cpf);
            Assert.StartsWith("== TabMainPage ==", tela);
            return tela;
        }

        // An order of 3 bags of rice, delivered at "Casa" by branch 1 and paid in cash (change for R$ 100); its number.
        static async Task<string> NovoPedido()
        {
            return await Ambiente.Pedir(await Ambiente.CarrinhoEmCasa(("arroz", 3)));
        }

        /// <summary>
        /// Keeps only the lines announcing an opened link, URL-decoded and joined with newlines.
        /// Example: the line '(opens tel:11%2099)' becomes '(opens tel:11 99)'.
        /// </summary>
        static string Abertos(string tela) => string.Join("\n", tela.Split('\n').Where(l => l.StartsWith("(opens ")).Select(Uri.UnescapeDataString));

        [Fact]
        public async Task MeusPedidosMostraOPedidoSeusItensEOsContatosDaLoja()
        {
            string cdPedido = null;
            // cdPedido is set by the preparing lambda, so it holds the order number only after
            // this call returns.
            await EntrarComoNovoCliente(async () => cdPedido = await NovoPedido());
            // Single: the new customer must have exactly one order.
            var pedido = (await Api.Ecommerce.ListaPedidosComItensGetAsync(1, 5)).Single();

            phone.Do("tap Mais");
            var tela = phone.Do("tap \"Meus pedidos\"");
            Assert.StartsWith("== Meus pedidos ==", tela);
            Assert.Contains($"listaPedidos#1 Recebido | {pedido.Loja} - {DateTime.Today:dd/MM/yyyy} |", tela);
            Assert.Contains($"Número: {cdPedido} |", tela);
            Assert.Contains("Troco para: R$ 100,00 | Pagamento: Dinheiro", tela);
            // Rows start collapsed: items appear only after Exibir detalhe, which then offers
            // Recolher.
            Assert.DoesNotContain("Arroz", tela);
            var pedidos = (eCommerce.ViewModel.MeusPedidosViewModel)DeviceHost.CurrentPage.BindingContext;
            // Reloading and reaching the end of the list in one UI turn must leave the view-model
            // busy.
            Assert.True(DeviceHost.Run(() => { pedidos.LoadPedidoCommand.Execute(null); pedidos.RemainingItemsThresholdReachedCommand.Execute(null); return pedidos.IsBusy; }));

            tela = phone.Do("tap \"listaPedidos#1 Exibir detalhe\"");
            Assert.Contains("Arroz branco tipo 1 5 kg | Preço: R$ 24,90 | Qtde: 3 | Total: R$ 74,70", tela);
            Assert.Contains("Recolher", tela);

            // The contact links carry the store's WhatsApp, phone and e-mail from the Api's order
            // data; the message and the subject name the order number.
            var whatsapp = Abertos(phone.Do("tap \"listaPedidos#1 AbreWhatsappCommand\""));
            Assert.StartsWith($"(opens whatsapp://send/?phone={pedido.LojaWhatsApp}&text=Nome: Teste\nPedido: {cdPedido}\nReceber em: Avenida Paulista, 10", whatsapp);
            Assert.Equal($"(opens tel:{pedido.LojaTelefone})", Abertos(phone.Do("tap \"listaPedidos#1 AbreTelefoneCommand\"")));
            Assert.StartsWith($"(opens mailto:{pedido.LojaEmail}?subject=Pedido: {cdPedido}&body=Nome: Teste\n", Abertos(phone.Do("tap \"listaPedidos#1 AbreEmailCommand\"")));
        }

        [Fact]
        public async Task ComprarDeNovoPedeOEnderecoEDepoisMantemOuTrocaOsItensDoCarrinho()
        {
            await EntrarComoNovoCliente(async () => await Ambiente.Pedir(await Ambiente.CarrinhoEmCasa(("arroz", 3), ("maçã", 2))));
            phone.Do("tap Mais");
            phone.Do("tap \"Meus pedidos\"");
            // Lists the server cart as name: quantity, with at most one decimal, so each step
            // checks the cart data itself and not only the screen.
            async Task<string> Quantidades() => string.Join(" ", (await Api.Ecommerce.CarrinhoGetAsync()).Itens.Select(i => $"{i.NmProduto}: {i.QtPedido:0.#}"));

            // The first try opens the delivery page; choosing the first address returns to My
            // orders, and the second try fills the cart.
            var tela = phone.Do("tap \"listaPedidos#1 Comprar de novo\"");
            Assert.StartsWith("== Entrega ==", tela);
            Assert.StartsWith("== Meus pedidos ==", phone.Do("tap collectionView#1"));

            tela = phone.Do("tap \"listaPedidos#1 Comprar de novo\"");
            Assert.StartsWith("== Carrinho ==", tela);
            // The screen shows the apples as 2 units of 500 g, R$ 4,95 each for R$ 9,90, while the
            // server cart holds 1, so the screen and the cart data are checked separately.
            Assert.Contains("Maçã gala (kg)(500 g) | [ExcluirProdutosCommand] | Preço: R$ 4,95 | [DiminuirProdutosCommand] | 2 | [AumentarProdutosCommand] | Total: R$ 9,90", tela);
            Assert.Equal("Arroz branco tipo 1 5 kg: 3 Maçã gala (kg): 1", await Quantidades());

            // With items already in the cart, buying again asks whether to keep them. Sim adds the
            // order on top (3+3 rice, 1+1 apple); Não leaves the cart holding the order alone.
            foreach (var (resposta, quantidades) in new[] { ("Sim", "Arroz branco tipo 1 5 kg: 6 Maçã gala (kg): 2"), ("Não", "Arroz branco tipo 1 5 kg: 3 Maçã gala (kg): 1") })
            {
                // Each round goes back and reopens My orders before buying again.
                phone.Do("back");
                phone.Do("tap \"Meus pedidos\"");
                tela = phone.Do("tap \"listaPedidos#1 Comprar de novo\"");
                Assert.Contains("-- alert: Itens\nJá existem itens no seu carrinho, deseja mantê-los?\n-- [Sim] [Não]", tela);
                Assert.StartsWith("== Carrinho ==", phone.Do("answer " + resposta));
                Assert.Equal(quantidades, await Quantidades());
            }
        }

        // After log-in the app opens the rating with the server's delivered orders to rate (E46); the seed's only one is
        // Maria's, spent once rated, so the page gets this customer's own order the same way.
        [Fact]
        public async Task AvaliarPedidoPedeAsTresNotasEDepoisVaiAoInicio()
        {
            string cdPedido = null;
            await EntrarComoNovoCliente(async () => cdPedido = await NovoPedido());
            // The rating page is opened directly with a one-item list naming this order; the
            // answers are written into that same object, which is read back at the end.
            var lista = new List<EcomPedidoPesquisa> { new EcomPedidoPesquisa { cdEmpresa = Ambiente.CdEmpresa, cdPedido = int.Parse(cdPedido) } };
            DeviceHost.Run(() => { Global.NavigationService.NavigateToAvaliacaoPedido(lista); });
            Assert.Contains("Avaliação do Pedido " + cdPedido, phone.Do("show"));

            // Back on the rating page asks to leave the app; Não keeps the rating open.
            var tela = phone.Do("back");
            Assert.Contains("-- alert: Sair\nDeseja sair do aplicativo?\n-- [Sim] [Não]", tela);
            phone.Do("answer Não");

            // Each list tap picks a score by row, so list1#3 gives 3. With only two of the three
            // scores given, OK refuses to go on.
            phone.Do("tap list1#3");
            phone.Do("tap list2#4");
            tela = phone.Do("tap OK");
            Assert.Contains("-- alert: Aviso\nÉ necessário realizar a avaliação do Pedido para prosseguir.", tela);
            phone.Do("answer OK");

            // With the third score and the three notes, OK saves and goes to the main tabs; the
            // object in lista now holds 3, 4, 5, the three notes and a reply date.
            phone.Do("tap list3#5");
            phone.Do("type Observação Fácil");
            phone.Do("type \"Observação#2\" Cedo");
            phone.Do("type \"Observação#3\" Frescos");
            Assert.StartsWith("== TabMainPage ==", phone.Do("tap OK"));
            var avaliacao = lista.Single();
            Assert.Equal((3, 4, 5, "Fácil", "Cedo", "Frescos"),
                (avaliacao.NotaAppSite, avaliacao.NotaEntrega, avaliacao.NotaProdutos, avaliacao.ObsAppSite, avaliacao.ObsEntrega, avaliacao.ObsProdutos));
            Assert.NotNull(avaliacao.dtResposta);

            // Saving fails (the account was deleted on another phone): OK tries again and says why again.
            await Api.Usuario.DeleteUsuarioPostAsync();
            DeviceHost.Run(() => { Global.NavigationService.NavigateToAvaliacaoPedido(new List<EcomPedidoPesquisa> { new EcomPedidoPesquisa { cdPedido = int.Parse(cdPedido) } }); });
            // Only the alert title is checked; after it is dismissed, a second OK must open the
            // warning again.
            Assert.Contains("-- alert: Aviso\n", Do("tap list1#3", "tap list2#4", "tap list3#5", "tap OK"));
            Assert.Contains("-- alert: Aviso\n", Do("answer OK", "tap OK"));
        }

        [Fact]
        public async Task MeusEnderecosEditaEExcluiUmEndereco()
        {
            // Two addresses are prepared before login, so the list shows both, each with its CEP
            // rendered without the hyphen.
            await EntrarComoNovoCliente(async () =>
            {
                await Ambiente.NovoEndereco();
                await Ambiente.NovoEndereco("Trabalho", "05422-030", "Pinheiros", "Rua dos Pinheiros");
            });
            phone.Do("tap Mais");
            var tela = phone.Do("tap \"Meus endereços\"");
            Assert.Contains("collectionView#1 Casa | Avenida Paulista, Bela Vista | CEP:01310100", tela);
            Assert.Contains("collectionView#2 Trabalho | Rua dos Pinheiros, Pinheiros | CEP:05422030", tela);

            phone.Do("tap collectionView#2");
            // Editing opens the form holding the current name, and ALTERAR returns to the list
            // with the new name in the same row.
            Assert.Contains("NomeEndereco: \"Trabalho\"", phone.Do("tap \"collectionView#2 EditarEnderecoCommand\""));
            phone.Do("type NomeEndereco Escritório");
            Assert.Contains("collectionView#2 Escritório |", phone.Do("tap ALTERAR"));

            phone.Do("tap collectionView#1");
            tela = phone.Do("tap \"collectionView#1 ExcluirEnderecoCommand\"");
            // Não on the delete alert keeps the row; Sim removes it, and the server then lists
            // only the renamed address.
            Assert.Contains("-- alert: Deseja Excluir o Endereço?\nCasa\n-- [Sim] [Não]", tela);
            Assert.Contains("collectionView#1 Casa", phone.Do("answer Não"));
            phone.Do("tap \"collectionView#1 ExcluirEnderecoCommand\"");
            tela = phone.Do("answer Sim");
            Assert.DoesNotContain("Casa", tela);
            Assert.Equal(new[] { "Escritório" }, (await Api.Endereco.EnderecosCliente_v2_GetAsync()).Select(e => e.NomeEndereco));
        }

        [Fact]
        public async Task MeusCartoesExcluiOCartao()
        {
            // The card is saved through the Api by a lambda that returns the task directly. The
            // list shows the holder's name in upper case, only the last four digits and a
            // month/year validity.
            await EntrarComoNovoCliente(() => Api.Ecommerce.CartaoPostAsync(1, new EcomPgto
            {
                Numero = "4111 1111 1111 1111", NomeCliente = "Teste da Silva", Validade = new DateTime(2031, 5, 1)
            }));
            phone.Do("tap Mais");
            var tela = phone.Do("tap \"Meus cartões\"");
            Assert.Contains("collectionView#1 TESTE DA SILVA | **** **** **** 1111 Válido até: 05/2031", tela);

            phone.Do("tap collectionView#1");
            tela = phone.Do("tap \"collectionView#1 ExcluirCartaoCommand\"");
            Assert.Contains("-- alert: Deseja Excluir o cartão?\n**** **** **** 1111\n-- [Sim] [Não]", tela);
            // After Sim the list renders empty and the server has no cards left.
            Assert.Contains("list collectionView: (empty)", phone.Do("answer Sim"));
            Assert.Empty(await Api.Ecommerce.ListaCartoesGetAsync());
        }

        [Fact]
        public async Task SemDadosAsListasDoClienteDizemQueNaoHaNada()
        {
            await EntrarComoNovoCliente();
            phone.Do("tap Mais");
            // For a customer with no data, each list renders as empty followed by its own message;
            // back returns to Mais for the next option.
            foreach (var (opcao, mensagem) in new[] { ("Meus pedidos", "Nenhum pedido encontrado!"), ("Meus endereços", "Nenhum endereço encontrado!"),
                                                      ("Meus cartões", "Nenhum cartão encontrado!"), ("Notificações", "Nenhuma notificação encontrada!") })
            {
                Assert.Contains(": (empty)\n" + mensagem + "\n", phone.Do($"tap \"{opcao}\""));
                phone.Do("back");
            }
        }

        [Fact]
        public async Task NossasLojasMostraAsLojasEAbreOsContatos()
        {
            await EntrarComoNovoCliente();
            var lojas = await Api.Lojas.ListaFiliaisGetAsync(Ambiente.CdEmpresa);
            phone.Do("tap Mais");
            var tela = phone.Do("tap \"Nossas lojas\"");
            // Every branch from the Api must appear with its notes on one line, newlines replaced
            // by spaces, followed by three contact buttons.
            Assert.All(lojas, l => Assert.Contains($" {l.AppNome} | {l.AppObs.Replace('\n', ' ')} | [AbreWhatsappCommand] | [AbreTelefoneCommand] | [AbreEmailCommand]\n", tela));

            // The first row's buttons open links built from the first branch's numbers and e-mail,
            // with its name in the message and the subject.
            var loja = lojas.First();
            Assert.Equal($"(opens whatsapp://send/?phone={loja.WhatsAppNumero}&text=Olá, sou cliente da Loja: *{loja.AppNome}* e estou com uma dúvida.)",
                Abertos(phone.Do("tap \"collectionView#1 AbreWhatsappCommand\"")));
            Assert.Equal($"(opens tel:{loja.TelefoneNumero})", Abertos(phone.Do("tap \"collectionView#1 AbreTelefoneCommand\"")));
            Assert.Equal($"(opens mailto:{loja.EmailPedido}?subject=Loja: {loja.AppNome}&body=)", Abertos(phone.Do("tap \"collectionView#1 AbreEmailCommand\"")));
        }

        // A company without club and shop: the customer's flags say so when the main tabs are built.
        [Fact]
        public async Task SemClubeNemLojaAsAbasMostramAsLojas()
        {
            await Ambiente.NovoCliente();
            var lojas = await Api.Lojas.ListaFiliaisGetAsync(Ambiente.CdEmpresa);
            // The flags are cleared on UsuarioGlobal after the customer is created and before the
            // tabs are built; the phone is not logged in through the screen here.
            Global.UsuarioGlobal.UsaCRM = Global.UsuarioGlobal.UsaECOM = false;
            AbrirAbas();

            Assert.Contains("tabs: *Início* | Lojas | Lojas | Mais", phone.Do("show"));
            // Both the club tab and the shop tab must show Lojas and every branch, without the
            // contact buttons the stores page has.
            foreach (var aba in new[] { "tabPageClube", "tabPageComprar" })
            {
                var tela = phone.Do("tap " + aba);
                Assert.Contains("\nLojas\nlist collectionView:\n", tela);
                Assert.All(lojas, l => Assert.Contains($" {l.AppNome} | {l.AppObs.Replace('\n', ' ')}\n", tela));
            }
        }

        /// <summary>
        /// Inner text of the first paragraph in the server's HTML, matched non-greedily up to the
        /// first closing tag. Example: '&lt;p&gt;A&lt;/p&gt;&lt;p&gt;B&lt;/p&gt;' gives 'A'.
        /// </summary>
        static string Paragrafo(string html) => Regex.Match(html, "<p>(.*?)</p>").Groups[1].Value;

        [Fact]
        public async Task PaginasInformativasMostramOHtmlDoServidor()
        {
            // The terms of use are reached from sign-up, before any login; two backs return to
            // Login so a new customer can log in afterwards.
            var empresa = await Api.Empresa.EmpresaGetAsync(Ambiente.CdEmpresa);
            phone.Do("tap Cadastre-se");
            var tela = phone.Do("tap \"Li e concordo com os termos de uso\"");
            Assert.StartsWith("== Termos de Uso ==", tela);
            Assert.Contains(Paragrafo(await Api.Ecommerce.MenusRodapeOpcaoHtmlGetAsync(Ambiente.CdEmpresa, empresa.CdMenuOpcaoTermosDeUso)), tela);
            phone.Do("back");
            phone.Do("back");

            await EntrarComoNovoCliente();
            phone.Do("tap Mais");
            // Each menu option must show its title and the first paragraph of the HTML the server
            // returns for the company's option code.
            foreach (var (opcao, titulo, cdOpcao) in new[] { ("Sobre nós", "Sobre Nós", empresa.CdMenuOpcaoSobreNos),
                ("Política de privacidade", "Política de Privacidade", empresa.CdMenuOpcaoPoliticaPrivacidade),
                ("Troca e devolução", "Troca e Devolução", empresa.CdMenuOpcaoTrocaDevolucao) })
            {
                tela = phone.Do($"tap \"{opcao}\"");
                Assert.StartsWith($"== {titulo} ==", tela);
                Assert.Contains(Paragrafo(await Api.Ecommerce.MenusRodapeOpcaoHtmlGetAsync(Ambiente.CdEmpresa, cdOpcao)), tela);
                phone.Do("back");
            }
            // Cupom Verde is checked against fixed text, not server HTML.
            Assert.Contains("== Cupom Verde ==\nCupom Verde\nO cupom das suas compras em formato digital, sem papel.", phone.Do("tap \"Cupom Verde\""));
            phone.Do("back");

            // An option code set on UsuarioGlobal with no page behind it makes tapping Sobre nós
            // show a not-found error.
            Global.UsuarioGlobal.CdMenuOpcaoSobreNos = 99;
            Assert.Contains("-- alert: Erro\nPágina não encontrada.\n", phone.Do("tap \"Sobre nós\""));
        }

        // Maria's notifications (the seed's only ones); the main tabs open for her without the log-in's rating page.
        [Fact]
        public async Task NotificacoesMostraOContadorDasNaoLidasEExcluiUma()
        {
            await Ambiente.Logar("maria@valvalia.com.br", "1234");
            // The notifications are read before the tabs open, to know how many are unread and
            // which read one to delete.
            var notificacoes = await Api.Notificacao.ListaNotificacaoGetAsync(1, 20);
            var lida = notificacoes.First(n => n.InLida);
            AbrirAbas();

            var tela = phone.Do("show");
            // The unread count shows on the tabs screen, and tapping that count opens the list.
            Assert.Contains("== TabMainPage ==\n" + notificacoes.Count(n => !n.InLida) + "\n", tela);
            tela = phone.Do("tap " + notificacoes.Count(n => !n.InLida));
            Assert.StartsWith("== Notificações ==", tela);
            // Rows are numbered from 1 in the Api's first-page order, so the read notification's
            // row is its index plus one.
            var n = notificacoes.IndexOf(lida) + 1;
            Assert.Contains($"list1#{n} {lida.Titulo} | {lida.Mensagem} | {lida.Data:dd/MM/yyyy HH:mm} | [Excluir]", tela);

            tela = phone.Do($"tap \"list1#{n} Excluir\"");
            Assert.Contains("-- alert: Exclusão\nDeseja Excluir esta notificação?\n-- [Sim] [Não]", tela);
            Assert.DoesNotContain(lida.Titulo, phone.Do("answer Sim"));
            // After Sim the row is gone from the screen and the notification from the server.
            Assert.DoesNotContain(await Api.Notificacao.ListaNotificacaoGetAsync(1, 20), x => x.IdNotificacao == lida.IdNotificacao);

            // The end of the list reached while the notifications reload: the page stays loading.
            var vm = (eCommerce.ViewModel.NotificacoesViewModel)DeviceHost.CurrentPage.BindingContext;
            // The reload and the end-of-list command run in one UI turn, and the screen is read in
            // the same Run, before the reload can finish.
            DeviceHost.Run(() => { vm.LoadNotificacaoCommand.Execute(null); vm.RemainingItemsThresholdReachedCommand.Execute(null); tela = phone.Screen; });
            Assert.Contains("(loading)", tela);
        }
    }
}
