using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using eCommerce;
using eCommerce.ViewModel;
using eCommerce.Views;
using Model;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace ValvaLia.Tests
{
    // The split pages (issue 6) and the missing pages (issue 7), opened through the app's own navigation
    // on the Forms stand-in's phone, with the app started as the Android head starts it (a new phone each test).
    public class PaginasTests : NovoAparelho
    {
        static readonly CultureInfo PtBr = new CultureInfo("pt-BR");

        public PaginasTests()
        {
            CultureInfo.CurrentCulture = PtBr;
            DeviceHost.Reset();
            DeviceHost.Start(DeviceHost.Run(() => new ValvaLia.App(null, null)));
        }

        static T Abrir<T>(Func<Task> navegar) where T : Page
        {
            DeviceHost.Run(() => { navegar(); });
            Assert.Empty(DeviceHost.Errors);
            Assert.Null(DeviceHost.OpenRequest);
            return Assert.IsType<T>(DeviceHost.CurrentPage);
        }

        // What the phone shows under an element, in order.
        static IEnumerable<Element> Tela(Element e) => DeviceHost.VisibleChildren(e).SelectMany(c => Tela(c).Prepend(c));

        static string Texto(Element v) => v switch
        {
            Label l => l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text,
            Button b => b.Text,
            RadioButton r => r.Content as string,
            _ => null
        };

        static List<string> Textos(Element e) => Tela(e).Select(Texto).Where(t => t != null).ToList();

        static void Tocar(Element pagina, string texto) => DeviceHost.Tap(Tela(pagina).First(v => Texto(v) == texto));

        // A new customer whose cart, at branch 1, holds rice and bananas; the cart's address is the current one.
        static async Task<int> ClienteComCarrinho()
        {
            await Ambiente.NovoCliente();
            var casa = await Ambiente.CarrinhoEmCasa(("arroz", 3), ("banana", 2));
            Global.EcomEndereco = await Api.Endereco.EnderecoCestaGetAsync();
            return casa;
        }

        [Fact]
        public async Task CarrinhoMostraOsItensEOTotalDoServidor()
        {
            await ClienteComCarrinho();
            var carrinho = await Api.Ecommerce.CarrinhoGetAsync();

            var pagina = Abrir<Carrinho>(() => Global.NavigationService.NavigateToCarrinho());

            Assert.IsType<CarrinhoViewModel>(pagina.BindingContext);
            var textos = Textos(pagina);
            Assert.All(carrinho.Itens, i => Assert.Contains(textos, t => t.StartsWith(i.NmProduto)));
            Assert.Equal(carrinho.Itens.Count, DeviceHost.VisibleChildren(Tela(pagina).OfType<ListView>().Single()).Count());
            Assert.Contains("Total:", textos);
            Assert.Contains(carrinho.VlTotal.ToString("C2", PtBr), textos);
        }

        [Fact]
        public async Task AgendamentoListaAsJanelasEAsFormasDePagamentoDaFilialDoCarrinho()
        {
            var cdEndereco = await ClienteComCarrinho();
            var janelas = await Api.Ecommerce.ListaJanelasEntrega_v2_GetAsync(1, cdEndereco);
            var pagamentos = await Api.Ecommerce.ListaPagamentosGetAsync(1);
            var pix = (await Api.Ecommerce.ListaPagamentosTransferenciasGetAsync(1)).Single(p => p.CdFormaPagamento == 70);
            var carrinho = await Api.Ecommerce.CarrinhoGetAsync();

            var pagina = Abrir<Agendamento>(() => Global.NavigationService.NavigateToAgendamento(carrinho));

            Assert.IsType<AgendamentoViewModel>(pagina.BindingContext);
            Assert.Equal(janelas.Select(j => j.Janelas.Select(e => e.ToString())),
                         Tela(pagina).OfType<Picker>().Select(p => p.Items.AsEnumerable()));
            var textos = Textos(pagina);
            Assert.All(janelas, j => Assert.Contains(j.DiaDaSemana, textos));
            Assert.Contains(pix.NmFormaPagamento, textos);
            Assert.All(pagamentos.Where(p => p.Online), p => Assert.Contains(p.NomeExibicao, textos));

            Tocar(pagina, "Pagar na entrega");
            textos = Textos(pagina);
            Assert.All(pagamentos.Where(p => !p.Online), p => Assert.Contains(p.NomeExibicao, textos));
        }

        static T Nome<T>(Element pagina, string nome) where T : Element => Assert.IsType<T>(pagina.FindByName(nome));

        [Fact]
        public void LoginCadastroTrocarSenhaECupomVerdeAbremComSeusViewModels()
        {
            var login = Abrir<Login>(() => Global.NavigationService.NavigateToLogin());
            Assert.IsType<LoginViewModel>(login.BindingContext);
            Nome<Entry>(login, "entryEmail");
            Nome<Entry>(login, "entrySenha");
            Assert.Subset(new HashSet<string>(Textos(login)), new HashSet<string> { "Entrar", "Esqueci minha senha", "Cadastre-se", "Entrar como convidado" });

            Tocar(login, "Cadastre-se");
            var cadastro = Assert.IsType<Cadastro>(DeviceHost.CurrentPage);
            var novo = Assert.IsType<CadastroViewModel>(cadastro.BindingContext);
            Assert.Equal(Ambiente.CdEmpresa, novo.Cliente.CdEmpresa);
            Assert.False(novo.Cliente.EmEdicao);
            Assert.True(Nome<StackLayout>(cadastro, "novoCadastro").IsVisible);
            Nome<Entry>(cadastro, "entryCpf");
            Nome<CheckBox>(cadastro, "chkTermos");
            DeviceHost.Back();

            var perfil = Abrir<Cadastro>(() => Global.NavigationService.NavigateToCadastro(new Cliente { Nome = "Maria" }));
            Assert.True(((CadastroViewModel)perfil.BindingContext).Cliente.EmEdicao);
            Assert.False(Nome<StackLayout>(perfil, "novoCadastro").IsVisible);
            Assert.Equal("Maria", Nome<Entry>(perfil, "entryNome").Text);

            var trocarSenha = Abrir<TrocarSenha>(() => Global.NavigationService.NavigateToTrocarSenha());
            Assert.IsType<TrocarSenhaViewModel>(trocarSenha.BindingContext);
            Nome<Entry>(trocarSenha, "entrySenhaAntiga");
            Nome<Entry>(trocarSenha, "entryNovaSenha");
            Nome<Entry>(trocarSenha, "entryConfirmaSenha");
            Assert.Contains("Alterar", Textos(trocarSenha));

            Assert.Equal("Cupom Verde", Abrir<CupomVerde>(() => Global.NavigationService.NavigateToCupomVerde()).Title);
        }

        [Fact]
        public async Task NotificacoesMeusPedidosEClubeMostramOsDadosDoCliente()
        {
            await Ambiente.Logar("maria@valvalia.com.br", "1234");

            var notificacoes = Abrir<Notificacoes>(() => Global.NavigationService.NavigateToNotificacoes());
            Assert.IsType<NotificacoesViewModel>(notificacoes.BindingContext);
            var textos = Textos(notificacoes);
            Assert.All(await Api.Notificacao.ListaNotificacaoGetAsync(1, 20), n => Assert.Contains(n.Titulo, textos));

            var pedidos = Abrir<MeusPedidos>(() => Global.NavigationService.NavigateToMeusPedidos());
            Assert.IsType<MeusPedidosViewModel>(pedidos.BindingContext);
            Assert.Same(pedidos, pedidos.FindByName("pageMeusPedidos"));
            textos = Textos(pedidos);
            Assert.All(await Api.Ecommerce.ListaPedidosComItensGetAsync(1, 5), p => Assert.Contains("Número: " + p.CdPedido, textos));

            var clube = Abrir<Clube>(() => Global.NavigationService.NavigateToClube());
            Assert.IsType<ClubeViewModel>(clube.BindingContext);
            textos = Textos(clube);
            Assert.All(await Api.Brindes.ListaBrindesGruposGetAsync(Ambiente.CdEmpresa), g => Assert.Contains(g.NmGrupo, textos));
        }

        [Fact]
        public async Task TabMaisMostraOClienteEUmaLinhaPorOpcao()
        {
            await Ambiente.Logar("maria@valvalia.com.br", "1234");
            var principal = Abrir<TabMainPage>(() => Global.NavigationService.NavigateToTabMainPage(false));
            DeviceHost.Tap(principal.FindByName("tabPageMais") as Element);
            var mais = Assert.IsType<TabMais>(Tela(principal).OfType<TabMais>().Single());
            Assert.IsType<TabMaisViewModel>(mais.BindingContext);

            var cliente = await Api.Cliente.ClienteGetAsync();
            Nome<Xamarin.CommunityToolkit.UI.Views.AvatarView>(mais, "avatar");
            Assert.Equal(cliente.Nome, Nome<Label>(mais, "nomeCliente").Text);
            Assert.Equal(cliente.Email, Nome<Label>(mais, "emailCliente").Text);
            Assert.Subset(new HashSet<string>(Textos(mais)), new HashSet<string> { "Meus pedidos", "Meu perfil", "Meus endereços", "Meus cartões",
                "Meu QR", "Notificações", "Trocar senha", "Nossas lojas", "Cupom Verde", "Sobre nós", "Política de privacidade",
                "Troca e devolução", "Como usar", "Excluir conta", "Sair" });

            Tocar(mais, "Cupom Verde");
            Assert.IsType<CupomVerde>(DeviceHost.CurrentPage);
        }
    }
}
