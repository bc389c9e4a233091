/*
 * Runs the loyalty club's screens end to end. Most tests start the app on the phone, log in
 * through Ambiente and open the main tabs, then drive the screen with text commands through Do and
 * compare the rendered text. Meanwhile the Api client reads or changes balances, extracts and
 * gifts on the server directly. Balances are read from the server before acting, so assertions are
 * relative to whatever points the Maria account holds. A second customer made by OutroCliente is
 * the other side of point and discount sharing. Where two commands must run in one UI turn, the
 * test takes the page's view-model from DeviceHost and runs them inside a single Run call.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using eCommerce;
using Xunit;

namespace ValvaLia.Tests
{
    // The loyalty club's jobs (issue 13) on the phone: the app started as the phone starts it, the customer logged in
    // through the Api and the main tabs opened, then the user's commands. Maria's points move only as much as each test needs.
    public class FidelidadeTests : NovoAparelho
    {
        const string Maria = "maria@valvalia.com.br";
        /// <summary>
        /// Brazilian culture, so the currency formatted in the expected text uses R$ and comma
        /// decimals as the screen does.
        /// </summary>
        static readonly CultureInfo PtBr = new CultureInfo("pt-BR");

        /// <summary>
        /// Starts the app, logs in through Ambiente and opens the main tabs, in that order, so the
        /// tabs are built only after the user is logged in.
        /// </summary>
        async Task Entrar(string email, string senha)
        {
            phone.Start();
            await Ambiente.Logar(email, senha);
            AbrirAbas();
        }

        /// <summary>
        /// Counts list rows in a rendered screen: lines that begin with two spaces, a word, '#', a
        /// number and a space. Example: a screen holding the lines '  lista#1 x' and '  lista#2 y'
        /// gives 2.
        /// </summary>
        static int Itens(string tela) => Regex.Matches(tela, @"^  \w+#\d+ ", RegexOptions.Multiline).Count;

        // Another customer, new: his CPF and name; the current user is still the one logged in before.
        static async Task<Model.Cliente> OutroCliente()
        {
            // Ambiente.NovoCliente changes UsuarioGlobal, so the earlier user is kept here and put
            // back after the new customer's data is read; the tests' later Api calls then act for
            // the earlier user again.
            var atual = Util.Global.UsuarioGlobal;
            await Ambiente.NovoCliente();
            var cliente = await Api.Cliente.ClienteGetAsync();
            Util.Global.UsuarioGlobal = atual;
            return cliente;
        }

        [Fact]
        public async Task ClubeMostraOSaldoEOsGruposDeBrindes()
        {
            await Entrar(Maria, "1234");
            var saldo = await Api.Usuario.UsuarioSaldoGetAsync();

            // The balance shown must match the server's value read just before; the two gift
            // groups are checked by their exact rendered rows.
            var tela = Do("tap Clube", "tap Fenletia");

            Assert.StartsWith("== Fenletia ==", tela);
            Assert.Contains($"Você possui {saldo} fenletia\nContinue comprando e acumule fenletia para trocar pelos nossos brindes.", tela);
            Assert.Contains("#1 Utilidades | a partir de 300 pontos | [Trocar]", tela);
            Assert.Contains("#2 Eletroportáteis | a partir de 1500 pontos | [Trocar]", tela);
        }

        [Fact]
        public async Task CompartilhaPontosPeloQrCodeDoOutroClienteRecusandoOProprioCpfEQuantidadeInvalida()
        {
            await Entrar(Maria, "1234");
            var destino = await OutroCliente();
            var saldo = await Api.Usuario.UsuarioSaldoGetAsync();
            Do("tap Clube", "tap Fenletia", "tap Compartilhar");

            // Typing the Maria account's own CPF as recipient is refused before any amount is
            // asked for.
            Assert.Contains("O destinatário não pode ser você!", Do("type \"CPF/CNPJ do destinatário\" 529.982.247-25", "tap IR"));
            // The scan command fills the recipient from a read QR code; the other customer's name
            // shows once IR confirms it.
            var tela = Do("tap \"LER QR CODE\"", "scan " + destino.Cpf, "tap IR");
            Assert.Contains(destino.NomeCompleto, tela);
            // Three amounts are refused in turn, each with its own message: zero, one more than
            // the balance, and a decimal written with a comma. None of them moves any points, as
            // the later balance checks show.
            Assert.Contains("Informe um valor maior que zero.", Do("type Quantidade 0", "tap ENVIAR"));
            Assert.Contains("Saldo insuficiente!", Do($"type Quantidade {saldo + 1}", "tap ENVIAR"));
            Assert.Contains("Informe um valor inteiro.", Do("type Quantidade 1,5", "tap ENVIAR"));

            // A valid 10 opens an alert naming the recipient, and the club page shows the balance
            // lowered by exactly 10.
            tela = Do("type Quantidade 10", "tap ENVIAR");
            Assert.Contains($"-- alert: Compartilhar\nVocê compartilhou 10 fenletia com {destino.NomeCompleto}\n", tela);
            Assert.Contains($"Você possui {saldo - 10} fenletia", tela);

            // ENVIAR tapped again while the share is on its way: the points go once.
            Do("answer OK", "tap Compartilhar", "type \"CPF/CNPJ do destinatário\" " + destino.Cpf, "tap IR", "type Quantidade 10");
            // The club view-model is taken from the page's BindingContext, and NextCommand runs
            // three times inside a single Run, so the later calls start before the first send
            // finishes. The balance must fall by 20 overall: 10 from the earlier share and 10 from
            // this one.
            var clube = (eCommerce.ViewModel.ClubeViewModel)Xamarin.Forms.Internals.DeviceHost.CurrentPage.BindingContext;
            Xamarin.Forms.Internals.DeviceHost.Run(() => { clube.NextCommand.Execute(null); clube.NextCommand.Execute(null); clube.NextCommand.Execute(null); });
            Assert.Equal(saldo - 20, await Api.Usuario.UsuarioSaldoGetAsync());
        }

        [Fact]
        public async Task PontosCompartilhadosSaemDeUmClienteEEntramNoOutro()
        {
            // Works through the Api only, without the phone; logging in through Ambiente is enough
            // for these calls.
            await Ambiente.Logar(Maria, "1234");
            var destino = await OutroCliente();
            var saldo = await Api.Usuario.UsuarioSaldoGetAsync();

            // CompartilhaPontosGetAsync returns the sender's new balance, and the newest extract
            // entry records -25 with the recipient's name.
            Assert.Equal(saldo - 25, await Api.Cliente.CompartilhaPontosGetAsync(25, destino.Cpf));
            var enviado = (await Api.Extrato.ListaExtratoGetAsync(1, 30)).First();
            Assert.Equal((-25, "Pontos enviados para " + destino.NomeCompleto), (enviado.Quantidade, enviado.Historico));

            // Logged in as the recipient with the new customer's password, the 25 points are its
            // whole balance and its only extract line.
            await Ambiente.Logar(destino.Email, "2468");
            Assert.Equal(25, await Api.Usuario.UsuarioSaldoGetAsync());
            var recebido = Assert.Single(await Api.Extrato.ListaExtratoGetAsync(1, 30));
            Assert.Equal((25, "Pontos recebidos de Maria Valvalia da Silva"), (recebido.Quantidade, recebido.Historico));

            // The recipient sends all 25 back to the Maria account's CPF and is left with 0, so
            // the Maria account ends at the balance it started with.
            Assert.Equal(0, await Api.Cliente.CompartilhaPontosGetAsync(25, "52998224725"));
            await Ambiente.Logar(Maria, "1234");
            Assert.Equal(saldo, await Api.Usuario.UsuarioSaldoGetAsync());
        }

        [Fact]
        public async Task ExtratoTrazAsMovimentacoesPaginaAPagina()
        {
            await Ambiente.Logar(Maria, "1234");
            var cliente = await OutroCliente();
            // 31 one-point shares give the other customer 31 received entries. After that customer
            // logs in on the phone, one send of all 31 back adds a 32nd and returns both balances
            // to where they were.
            for (int i = 0; i < 31; i++)
                await Api.Cliente.CompartilhaPontosGetAsync(1, cliente.Cpf);
            await Entrar(cliente.Email, "2468");
            await Api.Cliente.CompartilhaPontosGetAsync(31, "52998224725");

            var tela = Do("tap Clube", "tap Fenletia", "tap Extrato");

            Assert.StartsWith("== Extrato ==", tela);
            // All 32 movements must be listed, newest first: the send of 31 is #1 and the first
            // one-point receipt is #32.
            Assert.Equal(32, Itens(tela));
            Assert.Contains($"#1 31 Fenletia Pontos enviados para Maria Valvalia da Silva {DateTime.Today:dd/MM/yyyy}\n", tela);
            Assert.Contains($"#32 1 Fenletia Pontos recebidos de Maria Valvalia da Silva {DateTime.Today:dd/MM/yyyy}\n", tela);

            // The end of the list reached while the extract reloads: the page stays loading.
            var extrato = (eCommerce.ViewModel.MeuExtratoViewModel)Xamarin.Forms.Internals.DeviceHost.CurrentPage.BindingContext;
            // The reload and the end-of-list command run in one UI turn, and the screen is read
            // inside the same Run, before the reload can finish.
            Xamarin.Forms.Internals.DeviceHost.Run(() => { extrato.LoadCommand.Execute(null); extrato.RemainingItemsThresholdReachedCommand.Execute(null); tela = phone.Screen; });
            Assert.Contains("(loading)", tela);
        }

        [Fact]
        public async Task TrocaDeBrindeRecusaSaldoCurtoETrocaOQueOSaldoPaga()
        {
            // Gift #6 costs more than the balance and is refused with an alert alone; gift #1 asks
            // for confirmation first.
            await Entrar(Maria, "1234");
            var saldo = await Api.Usuario.UsuarioSaldoGetAsync();
            Do("tap Clube", "tap Fenletia", "tap \"Ver todas\"");

            Assert.Contains("-- alert: Brinde\nSaldo de fenletia insuficiente.\n", Do("tap \"#6 Trocar\""));
            Assert.Contains("-- alert: Troca\nConfirma troca do brinde selecionado?\n", Do("answer OK", "tap \"#1 Trocar\""));
            // Sim confirms the exchange: the success alert names the gift, and the club balance
            // shown drops by exactly 300.
            var tela = Do("answer Sim");

            Assert.Contains("-- alert: Brinde\nSqueeze ValvaLia 500 ml solicitado com sucesso!\n\nVá até uma de nossas lojas e retire seu brinde em um de nossos caixas!\n", tela);
            Assert.Contains($"Você possui {saldo - 300} fenletia", tela);

            // The end of the list reached while the gifts reload: the page stays loading.
            Do("answer OK");
            // OK closes the success alert first, so CurrentPage is the gift list again and its
            // BindingContext is that list's view-model.
            var brindes = (eCommerce.ViewModel.TrocarBrindesViewModel)Xamarin.Forms.Internals.DeviceHost.CurrentPage.BindingContext;
            Xamarin.Forms.Internals.DeviceHost.Run(() => { brindes.LoadCommand.Execute(null); brindes.RemainingItemsThresholdReachedCommand.Execute(null); tela = phone.Screen; });
            Assert.Contains("(loading)", tela);
        }

        [Fact]
        public async Task MeusBrindesCancelaOQueAguardaERecusaORetiradoEOCancelado()
        {
            await Entrar(Maria, "1234");
            var saldo = await Api.Usuario.UsuarioSaldoGetAsync();
            // The first gift of page 1 is redeemed through the Api before the page opens, so My
            // gifts starts with it as a waiting row #1.
            await Api.Brindes.ResgataBrindesGetAsync((await Api.Brindes.ListaBrindes_v2_GetAsync(Ambiente.CdEmpresa, 1, 10)).First().Codigo);
            Do("tap Clube", "tap Fenletia", "tap \"Meus brindes\"");

            // Tapping a waiting gift asks to cancel; Sim turns row #1 into Cancelado with its 300
            // points and a cancel date.
            Assert.Contains("-- alert: Cancelamento\nDeseja cancelar do brinde selecionado?\n", Do("tap \"#1 Aguardando você\""));
            var tela = Do("answer Sim");
            Assert.Matches(@"#1 Cancelado \| Nome: Squeeze ValvaLia 500 ml \| Fenletia: 300 \| .* \| Cancelado em: \d\d/", tela);
            // Tapping a cancelled or an already collected gift only warns. Going back, the club
            // page shows the starting balance, so cancelling returned the 300 points.
            Assert.Contains("-- alert: Aviso\nO brinde selecionado já foi cancelado.\n", Do("tap \"#1 Cancelado\""));
            Assert.Contains("-- alert: Aviso\nO brinde selecionado já foi retirado.\n", Do("answer OK", "tap \"Já com você\""));
            Assert.Contains($"Você possui {saldo} fenletia", Do("answer OK", "back"));

            // The end of the list reached while my gifts reload: the page stays loading.
            Do("tap \"Meus brindes\"");
            // My gifts is reopened first so the page on top, and its BindingContext, is that list
            // again.
            var meus = (eCommerce.ViewModel.MeusBrindesViewModel)Xamarin.Forms.Internals.DeviceHost.CurrentPage.BindingContext;
            Xamarin.Forms.Internals.DeviceHost.Run(() => { meus.LoadCommand.Execute(null); meus.RemainingItemsThresholdReachedCommand.Execute(null); tela = phone.Screen; });
            Assert.Contains("(loading)", tela);
        }

        [Fact]
        public async Task MeuQrLevaOCpfDoCliente()
        {
            await Entrar(Maria, "1234");

            var tela = Do("tap Mais", "tap \"Meu QR\"");

            Assert.StartsWith("== Meu QR ==", tela);
            // The QR code carries the logged-in customer's CPF as bare digits.
            Assert.Contains("qr code: 52998224725\n", tela);
        }

        [Fact]
        public async Task DescontosMostraOFixoOPercentualEOValorComSeuUso()
        {
            await Entrar(Maria, "1234");

            var tela = Do("tap Clube", "tap Descontos");

            // Expected dates are counted from today: the birthday discount is valid 25 days ahead,
            // the value discount 50 days ahead, and its one use was 4 days back. R$ 20,00 less the
            // R$ 5,00 used leaves the R$ 15,00 balance shown.
            Assert.Contains("Você possui descontos ativos\nUtilize os seus descontos abaixo\nDesconto fixo: 5%\n", tela);
            Assert.Contains($"\nDesconto de aniversário\n10%\nVálidade:\n{DateTime.Today.AddDays(25):dd/MM/yy}\n", tela);
            Assert.Contains($"Valor:\nR$ 20,00\nVálidade:\n{DateTime.Today.AddDays(50):dd/MM/yy}\nSaldo:\n", tela);
            Assert.Contains("R$ 15,00\nHistórico de utilização\n", tela);
            Assert.Contains($"#1 Você utilizou R$ 5,00 em {DateTime.Today.AddDays(-4):dd/MM/yyyy}\n", tela);
        }

        [Fact]
        public async Task CashbackMostraOSaldoEOsLancamentos()
        {
            await Entrar(Maria, "1234");
            var lancamentos = await Api.Descontos.ListaCashbackUtilizacaoGetAsync(1, 10);

            var tela = Do("tap Clube", "tap Cashback");

            // The total shown is the final cashback balance of the first entry the Api returns,
            // formatted as Brazilian currency.
            Assert.Contains(string.Format(PtBr, "Você acumulou {0:C2}", lancamentos[0].SaldoCashBackFinal), tela);
            Assert.Contains("Cashback recebido | Você recebeu R$ 15,00 em cashback | Cashback de boas-vindas", tela);
        }

        [Fact]
        public async Task TransacaoPendenteConfirmadaComSimFuiEu()
        {
            await Entrar(Maria, "1234");
            // The pending transaction is the first one with neither a confirmation nor a rejection
            // date; after confirming it on the phone, its row must read Confirmada with today's
            // date.
            var pendente = (await Api.Cliente.ListaTransacaoGetAsync()).First(t => t.dtConfirmacao == null && t.dtRejeicao == null);

            var tela = Do("tap Clube", "tap Transações", "tap Pendente");
            Assert.StartsWith("== Detalhe da Transação ==", tela);
            Assert.Contains(pendente.Descricao, tela);

            Assert.Contains("-- alert: Transação\nTransação confirmada com sucesso!\n", Do("tap \"Sim, fui eu\""));
            tela = Do("answer OK", "tap Clube", "tap Transações");
            Assert.Matches($@"#\d+ Confirmada  \| {Regex.Escape(pendente.Descricao)} \| Confirmada em {DateTime.Now:dd/MM/yy}", tela);
        }

        [Fact]
        public async Task DarDescontoSoParaQuemPodeENuncaParaSiMesmo()
        {
            await Entrar(Maria, "1234");
            // The Maria account must not see the option at all. The account logged in next can
            // give discounts but is refused when the typed CPF is its own.
            Assert.DoesNotContain("Compartilhar desconto", Do("tap Mais"));

            var destino = await OutroCliente();
            await Entrar("ana@valvalia.com.br", "5678");
            Do("tap Mais", "tap \"Compartilhar desconto\"");
            Assert.Contains("Você não pode dar desconto para si mesmo!", Do("type cpfDestino 39053344705", "tap IR"));
            // For the new customer, the screen shows the name and a validity 30 days from today
            // before ENVIAR.
            var tela = Do("type cpfDestino " + destino.Cpf, "tap IR");
            Assert.Contains($"{destino.NomeCompleto}\nDesconto válido até: {DateTime.Today.AddDays(30):dd/MM/yy}\n[ENVIAR]", tela);
            Assert.Contains("-- alert: Desconto\nDesconto enviado com sucesso.\n", Do("tap ENVIAR"));

            // Logged in as the recipient, exactly one open discount exists: 10 percent, due 30
            // days from today.
            await Ambiente.Logar(destino.Email, "2468");
            var desconto = Assert.Single(await Api.Descontos.GetDescontoEmAberto(destino.CdCliente.ToString()));
            Assert.Equal(10, desconto.Percentual);
            Assert.Equal(DateTime.Today.AddDays(30), desconto.Vencimento);
        }
    }
}
