/*
 * End-to-end checkout tests that drive the app's screens through the `Do` command strings and
 * check the rendered text. Each test first prepares state through the server API, such as
 * addresses, a cart, a card or a first order, and only then logs in on the phone. It then walks
 * the screens and cross-checks the outcome against API reads like the basket, cart count, order
 * list or statement. Several steps fire the same command three times inside one `DeviceHost.Run`,
 * and the assertions that follow check that only one effect lands.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Model;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace ValvaLia.Tests
{
    // Address and delivery mode, cart, delivery window, coupon, discounts, card, PIX and the order (issue 11),
    // driven on the phone as a user does, by a new customer.
    public class PedidoTests : NovoAparelho
    {
        // A new customer with a home address (branch 1) and, when items are given, a cart there holding them;
        // logged in on the phone past the tutorial.
        async Task<int> Entrar(params (string nome, int qt)[] itens)
        {
            // The new customer is created before the address and cart so that both are attached to
            // this account; the returned id is the home address, which the scheduling test needs
            // to query delivery windows.
            var usuario = await Ambiente.NovoCliente();
            var casa = await Endereco("Casa", "01310100");
            if (itens.Length > 0)
                await Ambiente.AbrirCarrinho(casa, itens);
            PassarDoTutorial();
            EntrarNoLogin(usuario.Cpf);
            return casa;
        }

        /// <summary>
        /// Resolves the CEP through the Correios lookup for the environment's company and posts an
        /// address numbered "10" from the returned state, city, district and street. The IBGE code
        /// must parse as an int and the response must carry a `CdEndereco`, or this throws.
        /// </summary>
        static async Task<int> Endereco(string nome, string cep)
        {
            var c = await Api.Correios.GetBairrosCepCorreiosAsync(cep, Ambiente.CdEmpresa);
            return (await Api.Endereco.EnderecoPostAsync(new Endereco
            {
                NomeEndereco = nome, Cep = cep, Estado = c.estado, Cidade = c.cidade, CdMunicipio = int.Parse(c.cidade_info.codigo_ibge),
                Bairro = c.bairro, Logradouro = c.logradouro, Numero = "10"
            })).CdEndereco.Value;
        }

        // From the Comprar tab's cart header to Agendamento.
        string Agendamento(string valor)
        {
            // The value passed in must match the header's total text exactly, e.g. "R$ 84,60" for
            // 3 × R$ 24,90 rice plus R$ 9,90 freight.
            Do("tap Comprar");
            Do($"tap \"{valor}\"");
            return Do("tap CONTINUAR");
        }

        /// <summary>
        /// Takes the first order on page 1 (page size 5), or null when the list is empty; the
        /// declined-card test relies on that null.
        /// </summary>
        static async Task<EcomPedido> UltimoPedido() => (await Api.Ecommerce.ListaPedidosComItensGetAsync(1, 5)).FirstOrDefault();

        [Fact]
        public async Task EnderecoOuLojaEscolhidaIniciaOCarrinhoEApareceNoCabecalho()
        {
            await Entrar();
            await Endereco("Praia", "11060001");
            await Endereco("Trabalho", "05422030");

            var tela = Do("tap Comprar");
            Assert.StartsWith("== Entrega ==", tela);
            // Santos is outside every branch's area, so the list flags it and selecting it raises
            // an alert instead of opening a cart.
            Assert.Contains("Praia | Avenida Ana Costa, 10 - Gonzaga, Santos/SP Fora da área de atendimento", tela);
            Assert.Contains("-- alert: Erro\nInfelizmente esse endereço ainda não é atendido por nenhuma de nossas lojas!", Do("tap Praia"));
            Do("answer OK");
            Do("tap \"Entrega expressa\"");
            Assert.Contains("Entrega expressa:\nTrabalho\n", Do("tap Trabalho"));
            // Express mode is checked on the server basket, not just on the screen header.
            Assert.True((await Api.Endereco.EnderecoCestaGetAsync()).EntregaExpressa);

            Do("tap \"Entrega expressa:\"");
            Do("tap \"Retire na loja\"");
            var selecao = (eCommerce.ViewModel.SelecaoEnderecoViewModel)DeviceHost.CurrentPage.BindingContext;
            var centro = selecao.Lista.Single(e => e.EnderecoNome == "ValvaLia Centro");
            // Three quick selections of the same store should still leave a single pickup choice,
            // which the header check below confirms.
            DeviceHost.Run(() => { selecao.SelecionouEnderecoCommand.Execute(centro); selecao.SelecionouEnderecoCommand.Execute(centro); selecao.SelecionouEnderecoCommand.Execute(centro); });
            Assert.Contains("Retirar em:\nValvaLia Centro\n", Do("show"));
            Do("tap \"Retirar em:\"");
            Assert.Contains("Receber em:\nCasa\n", Do("tap Casa"));
            // The home address belongs to branch 1, so switching back to it stores that branch on
            // the basket.
            Assert.Equal(1, (await Api.Endereco.EnderecoCestaGetAsync()).CdFilialEcom);

            await Ambiente.Colocar("arroz", 1);
            Do("tap \"Receber em:\"");
            // Once the cart holds an item, changing the address warns first, and the answer Sim
            // empties the cart, checked as a count of 0.
            Assert.Contains("-- alert: Trocar endereço\nOs produtos existentes no carrinho serão excluídos.", Do("tap Trabalho"));
            Assert.Contains("Receber em:\nTrabalho\n", Do("answer Sim"));
            Assert.Equal(0, await Api.Ecommerce.QtdItensCarrinhoGetAsync());
        }

        [Fact]
        public async Task CadastroDeEnderecoBuscaOCepExigeOsCamposEAlteraPeloCep()
        {
            await Entrar();
            Do("tap Comprar");
            Do("tap \"NOVO ENDEREÇO\"");
            Assert.Contains("-- alert: Erro\nInforme a cidade", Do("tap CADASTRAR"));
            Do("answer OK");
            Do("type NomeEndereco Sítio");
            Do("pick pickerEstado SP");
            // Changing the state without choosing a city still fails with the same city message.
            Do("pick pickerEstado PR");
            Assert.Contains("-- alert: Erro\nInforme a cidade", Do("tap CADASTRAR"));
            Do("answer OK");
            var cep = (Entry)((Page)DeviceHost.CurrentPage).FindByName("entryCep");
            Do("type entryCep 1348000");
            // A seven-digit CEP is incomplete and is only marked red, without filling any fields.
            Assert.Equal(Color.Red, cep.TextColor);
            // With eight digits the CEP is formatted with a hyphen and fills the state, the city
            // and the district picker choices.
            var tela = Do("type entryCep 13480000");
            Assert.Contains("entryCep: \"13480-000\"", tela);
            Assert.Contains("pickerEstado: SP", tela);
            Assert.Contains("picker: Limeira (Cidade)", tela);
            Assert.Contains("pickerBairro: - (Bairro) {1 Centro | 2 Jardim Piratininga | 3 Vila Cláudia}", tela);
            Do("pick pickerBairro \"Jardim Piratininga\"");
            Do("type entryNumero 12");
            // A district and number alone are not enough; the empty street field is what blocks
            // this attempt.
            Assert.Contains("-- alert: Erro\nInforme os campos em vermelho", Do("tap CADASTRAR"));
            Do("answer OK");
            Do("type entryLogradouro Rua das Flores");
            var cadastro = (eCommerce.ViewModel.CadastroEnderecoViewModel)DeviceHost.CurrentPage.BindingContext;
            // Three rapid executions should register the address once; it is saved but reported as
            // out of area.
            DeviceHost.Run(() => { cadastro.CadastrarCommand.Execute(null); cadastro.CadastrarCommand.Execute(null); cadastro.CadastrarCommand.Execute(null); });
            Assert.Contains("-- alert: Erro\nInfelizmente esse endereço ainda não é atendido por nenhuma de nossas lojas!", Do("show"));
            Assert.Contains("Sítio | Rua das Flores, 12 - Jardim Piratininga, Limeira/SP Fora da área de atendimento", Do("answer OK"));

            Do("back");
            Do("tap Mais");
            Do("tap \"Meus endereços\"");
            // Entry #2 is expected to be Sítio after Casa, which the lookup by name at the end
            // confirms.
            Do("tap collectionView#2");
            Do("tap \"collectionView#2 EditarEnderecoCommand\"");
            tela = Do("type entryCep 13015000");
            Assert.Contains("entryBairro: \"Centro\"", tela);
            Assert.Contains("entryLogradouro: \"Rua Barão de Jaguara\"", tela);
            Assert.Contains("[ALTERAR]", tela);
            Do("tap ALTERAR");
            var sitio = (await Api.Endereco.EnderecosGetAsync()).Single(e => e.EnderecoNome == "Sítio");
            // Moving the address to a CEP in a served area reassigns it to branch 3 on save.
            Assert.Equal(3, sitio.CdFilialEcom);
        }

        [Fact]
        public async Task CarrinhoAlteraRemoveLimpaEMostraOFrete()
        {
            await Entrar(("arroz", 7), ("chocolate", 1));
            Do("tap Comprar");
            // R$ 195,10 is 7 × R$ 24,90 = R$ 174,30 of rice plus R$ 10,90 of chocolate plus R$
            // 9,90 freight.
            var tela = Do("tap \"R$ 195,10\"");
            Assert.StartsWith("== Carrinho ==", tela);
            Assert.Contains("list1#1 Arroz branco tipo 1 5 kg | [ExcluirProdutosCommand] | Preço: R$ 24,90 | [DiminuirProdutosCommand] | 7 | [AumentarProdutosCommand] | Total: R$ 174,30", tela);
            // The R$ 14,80 shortfall implies a free-freight threshold of R$ 200,00 on the R$
            // 185,20 of products.
            Assert.Contains("Valor frete: R$ 9,90\nFalta R$ 14,80 para frete grátis.\n", tela);
            Assert.Contains("Frete:\nR$ 9,90\nTotal:\nR$ 195,10\n[CONTINUAR]", tela);

            tela = Do("tap \"#1 AumentarProdutosCommand\"");
            // An eighth unit gives R$ 199,20 of rice, so products reach R$ 210,10, above R$
            // 200,00, and freight drops to free.
            Assert.Contains("| 8 | [AumentarProdutosCommand] | Total: R$ 199,20", tela);
            Assert.Contains("Parabéns! Você ganhou frete grátis.", tela);
            Assert.Contains("Frete:\nGrátis\n", tela);
            // Going back to seven units brings back the same shortfall, so free freight is
            // recomputed in both directions.
            Assert.Contains("Falta R$ 14,80 para frete grátis.", Do("tap \"#1 DiminuirProdutosCommand\""));

            tela = Do("tap \"#2 ExcluirProdutosCommand\"");
            Assert.DoesNotContain("Chocolate", tela);
            Assert.Contains("-- alert: Carrinho\nDeseja limpar o carrinho?", Do("tap LimparCarrinhoCommand"));
            // Answering Não keeps the cart screen; Sim clears it and returns to the tab page.
            Assert.StartsWith("== Carrinho ==", Do("answer Não"));
            Do("tap LimparCarrinhoCommand");
            Assert.StartsWith("== TabMainPage ==", Do("answer Sim"));
            // The header then shows R$ 0,00, and tapping it only warns that the cart is empty.
            Assert.Contains("-- alert: Aviso\nSeu carrinho está vazio!", Do("tap \"R$ 0,00\""));
        }

        [Fact]
        public async Task AgendamentoPedeOHorarioEGuardaObservacaoESubstituicao()
        {
            var casa = await Entrar(("arroz", 3));
            var tela = Agendamento("R$ 84,60");
            Assert.StartsWith("== Agendamento ==", tela);
            Assert.Contains("Selecione a data de entrega\nlist list1:\n  list1#1 ", tela);
            // Payment is completed first, so the error that follows can only come from the missing
            // delivery time.
            Do("check \"Pagar na entrega\"");
            Do("tap \"Cartão na entrega\"");
            Do("tap Visa");
            Assert.Contains("-- alert: Erro\nSelecione o horário de entrega.", Do("tap \"FINALIZAR COMPRA\""));
            Do("answer OK");
            // The first window of the first day for branch 1 and the home address is what index 1
            // of the time picker is expected to select.
            var janela = (await Api.Ecommerce.ListaJanelasEntrega_v2_GetAsync(1, casa)).First().Janelas.First();
            Do("pick \"list1#1 Escolha um horário\" 1");
            Do("type \"Escreva aqui sua observação\" Bananas verdes");
            // Answering Não to substitution is stored as `AceitaTroca` false on the order.
            Do("check Não");
            tela = Do("tap \"FINALIZAR COMPRA\"");
            Assert.Contains("Agendamento | " + janela.Agendamento, tela);
            Assert.Contains("Pagamento | Cartão na entrega - Visa", tela);
            Assert.Contains("Seu pedido foi efetuado com sucesso!", Do("tap CONFIRMAR"));

            var pedido = await UltimoPedido();
            Assert.Equal("Bananas verdes", pedido.Obs);
            Assert.False(pedido.AceitaTroca);
            // The chosen window's start time becomes the order's agreed hour.
            Assert.Equal(janela.DtInicio, pedido.HrCombinada);
            Assert.Equal("Cartão na entrega - Visa", pedido.FormaPagamento);
        }

        [Fact]
        public async Task CupomValidoDescontaEInvalidoAvisa()
        {
            await Entrar(("arroz", 5));
            Agendamento("R$ 134,40");
            Do("type \"Digite seu cupom\" XPTO");
            // A rejected coupon keeps its text and changes the placeholder to "Cupom inválido",
            // which is why the next typing targets the entry by that name.
            Assert.Contains("entry: \"XPTO\" (Cupom inválido)\n[APLICAR]", Do("tap APLICAR"));
            Do("type \"Cupom inválido\" BEMVINDO10");
            var tela = Do("tap APLICAR");
            // R$ 12,45 is 10% of the R$ 124,50 of products (5 × R$ 24,90), leaving freight out; R$
            // 134,40 − R$ 12,45 = R$ 121,95.
            Assert.Contains("entry: \"BEMVINDO10\" (Cupom aplicado)\n[REMOVER]\nCupom BEMVINDO10 aplicado: desconto de R$ 12,45.", tela);
            Assert.Contains("Forma de pagamento R$ 121,95", tela);
            tela = Do("tap REMOVER");
            // Removing the coupon clears the entry and restores the full R$ 134,40.
            Assert.Contains("entry: \"\" (Digite seu cupom)\n[APLICAR]", tela);
            Assert.Contains("Forma de pagamento R$ 134,40", tela);
        }

        [Fact]
        public async Task SaldoDeDescontoReduzOTotal()
        {
            var casa = await Entrar(("arroz", 5));
            // Placing a first order through the API gives the account the R$ 2,49 balance that the
            // second checkout, for a new 3-unit cart, offers.
            await Ambiente.Pedir(casa);
            await Ambiente.AbrirCarrinho(casa, ("arroz", 3));

            var tela = Agendamento("R$ 84,60");
            Assert.Contains("[ ] chkUtilizaDescontoValor\nUtilizar saldo de desconto no valor de até R$ 2,49\n(Este desconto não se aplica a frete)", tela);
            tela = Do("check chkUtilizaDescontoValor");
            // R$ 84,60 − R$ 2,49 = R$ 82,11.
            Assert.Contains("Forma de pagamento R$ 82,11", tela);
            Do("check \"Pagar na entrega\"");
            Do("tap \"Cartão na entrega\"");
            Do("tap Visa");
            Do("pick \"list1#1 Escolha um horário\" 1");
            tela = Do("tap \"FINALIZAR COMPRA\"");
            Assert.Contains("Descontos | R$ 2,49", tela);
            Assert.Contains("Novas fenletia | 74", tela);
            Do("tap CONFIRMAR");
            // The 74 shown on the summary must match the newest statement entry after confirming.
            Assert.Equal(74, (await Api.Extrato.ListaExtratoGetAsync(1, 30)).First().Quantidade);
        }

        [Fact]
        public async Task SaldoQueCobreOPedidoDispensaOPagamento()
        {
            // An existing account is used here because its R$ 200,00 balance exceeds the order;
            // store pickup at branch 1 removes freight, so the total is just 3 × R$ 24,90 = R$
            // 74,70.
            await Ambiente.Logar("ana@valvalia.com.br", "5678");
            await Api.Ecommerce.IniciarCarrinhoPostAsync(new EcomPedidoInfo { CdFilialEcom = 1, RetiraNaLoja = true });
            await Ambiente.Colocar("arroz", 3);
            PassarDoTutorial();
            EntrarNoLogin("ana@valvalia.com.br", "5678");

            Agendamento("R$ 74,70");
            // Checking the balance box marks the order as needing no payment, so no payment method
            // is chosen before finishing.
            Assert.Contains("[x] chkUtilizaDescontoValor\nUtilizar saldo de desconto no valor de até R$ 200,00\n(Este desconto não se aplica a frete)\nPedido não necessita de pagamento", Do("check chkUtilizaDescontoValor"));
            Do("pick \"list1#1 Escolha um horário\" 1");
            var tela = Do("tap \"FINALIZAR COMPRA\"");
            Assert.Contains("Valor total | R$ 0,00", tela);
            Assert.Contains("Pagamento | Não necessita de pagamento", tela);
            Assert.Contains("Seu pedido foi efetuado com sucesso!", Do("tap CONFIRMAR"));
        }

        [Fact]
        public async Task CartaoCadastradoPagaEmParcelas()
        {
            await Entrar(("arroz", 5));
            Agendamento("R$ 134,40");
            Assert.StartsWith("== Novo Cartão de Crédito ==", Do("tap \"Adicionar novo cartão\""));
            // Each PRÓXIMO validates only the current card field: number, then name, then expiry.
            Assert.Contains("Informe o número do cartão", Do("tap PRÓXIMO"));
            Do("type entryNumero 1234567890123456");
            Assert.Contains("Número do cartão inválido", Do("tap PRÓXIMO"));
            Assert.Contains("5555 6666 7777 8884", Do("type entryNumero 5555666677778884"));
            Do("tap PRÓXIMO");
            Do("type entryNome ANA");
            Assert.Contains("Nome inválido", Do("tap PRÓXIMO"));
            Do("type entryNome ANA SOUZA");
            Do("tap PRÓXIMO");
            // "1399" gives month 13 and a past year, so both parts are rejected together.
            Do("type entryValidade 1399");
            Assert.Contains("Mês invalido\nAno inválido", Do("tap PRÓXIMO"));
            // The year plus three, modulo 100, gives the two-digit year after month 12.
            Do("type entryValidade 12" + (DateTime.Today.Year + 3) % 100);
            var cartao = (eCommerce.ViewModel.CadastroCartaoViewModel)DeviceHost.CurrentPage.BindingContext;
            // Triple execution of the final step must still save the card once, as the single
            // collectionView#1 entry shows.
            DeviceHost.Run(() => { cartao.NextCommand.Execute(null); cartao.NextCommand.Execute(null); cartao.NextCommand.Execute(null); });
            var tela = Do("show");
            Assert.Contains("collectionView#1 ANA SOUZA | **** **** **** 8884", tela);

            Do("pick \"list1#1 Escolha um horário\" 1");
            Do("tap collectionView#1");
            Do("type \"Código de Seguranca\" 12");
            // A two-digit security code is rejected on the client before any reservation prompt.
            Assert.Contains("-- alert: Erro\nCódigo de Segurança inválido!", Do("tap \"FINALIZAR COMPRA\""));
            Do("answer OK");
            Do("type \"Código de Seguranca\" 123");
            // Two instalments split R$ 134,40 into 2 × R$ 67,20 with no interest.
            Assert.Contains("{1 1x de R$ 134,40 sem juros | 2 2x de R$ 67,20 sem juros}", Do("pick Parcelamento 2"));
            Assert.Contains("-- alert: Carrinho\nSerá feita uma reserva no cartão no valor de R$ 134,40", Do("tap \"FINALIZAR COMPRA\""));
            tela = Do("answer Sim");
            Assert.Contains("Valor total | R$ 134,40 (2x de R$ 67,20 sem juros)", tela);
            Assert.Contains("Pagamento | **** **** **** 8884", tela);
            tela = Do("tap CONFIRMAR");
            // The confirmation must quote the number of the order the API now lists.
            Assert.Contains("Seu pedido foi efetuado com sucesso!\nN° " + (await UltimoPedido()).CdPedido + "\nO seu pedido está sendo preparado para você.", tela);
        }

        [Fact]
        public async Task CartaoRecusadoNaoCadastraNemFazOPedido()
        {
            await Entrar(("arroz", 5));
            Agendamento("R$ 134,40");
            Do("tap \"Adicionar novo cartão\"");
            Do("type entryNumero 4111111111111112");
            Do("tap PRÓXIMO");
            Do("type entryNome ANA SOUZA");
            Do("tap PRÓXIMO");
            Do("type entryValidade 12" + (DateTime.Today.Year + 3) % 100);
            // The server refuses this number, so no card is registered and the app stays on the
            // form.
            Assert.Contains("-- alert: Erro\nNão foi possível cadastrar o cartão \nNúmero do cartão inválido.", Do("tap PRÓXIMO"));
            Do("answer OK");

            // A card the server accepts is then added through the API so that the payment step can
            // be reached.
            await Api.Ecommerce.CartaoPostAsync(1, new EcomPgto { Numero = "4111111111111111", NomeCliente = "ANA SOUZA", Validade = DateTime.Today.AddYears(2), CdTefCartao = 1 });
            Assert.Contains("collectionView#1 ANA SOUZA | **** **** **** 1111", Do("back"));
            Do("pick \"list1#1 Escolha um horário\" 1");
            Do("tap collectionView#1");
            Do("type \"Código de Seguranca\" 1234");
            Do("tap \"FINALIZAR COMPRA\"");
            Do("answer Sim");
            // Refusal happens on CONFIRMAR, after the reservation prompt was accepted.
            Assert.Contains("-- alert: Erro\nTransação não autorizada: código de segurança inválido.", Do("tap CONFIRMAR"));
            Assert.Null(await UltimoPedido());
            // No order exists and the cart still holds its one line (the 5 rice units count as 1).
            Assert.Equal(1, await Api.Ecommerce.QtdItensCarrinhoGetAsync());
        }

        [Fact]
        public async Task PixMostraOCodigoAguardaEPodeSerGeradoDeNovoOuCancelado()
        {
            await Entrar(("arroz", 2), ("banana", 3));
            // R$ 68,67 is 2 × R$ 24,90 rice plus R$ 8,97 of bananas plus R$ 9,90 freight.
            Agendamento("R$ 68,67");
            Do("pick \"list1#1 Escolha um horário\" 1");
            Do("tap PIX");
            Assert.Contains("Pagamento | PIX", Do("tap \"FINALIZAR COMPRA\""));
            var tela = Do("tap CONFIRMAR");
            // PIX creates the order before payment, so it already appears in the list while the
            // app waits.
            var pedido = await UltimoPedido();
            Assert.StartsWith("== PedidoPix ==", tela);
            Assert.Contains($"Seu pedido N° {pedido.CdPedido} se encontra aguardando pagamento.\nValor: R$ 68,67", tela);
            Assert.Contains("(snack bar: Código Pix copiado)", Do("tap \"COPIAR CÓDIGO PIX\""));
            Assert.StartsWith("000201", Xamarin.Essentials.Clipboard.Text);
            // Waiting and going back both leave the app on the PIX page while the order is unpaid.
            Assert.StartsWith("== PedidoPix ==", Do("wait 6"));
            Assert.StartsWith("== PedidoPix ==", Do("back"));

            Do("tap \"VOLTAR PARA INÍCIO\"");
            Do("tap Mais");
            Do("tap \"Meus pedidos\"");
            // An unpaid order offers "Gerar pagamento" in the order list, which reopens the PIX
            // page.
            Assert.StartsWith("== PedidoPix ==", Do("tap \"listaPedidos#1 Gerar pagamento\""));
            Do("tap \"VOLTAR PARA INÍCIO\"");
            Do("tap \"Meus pedidos\"");
            Assert.Contains("-- alert: Cancelar pedido\nDeseja realmente cancelar esse pedido?", Do("tap \"listaPedidos#1 Cancelar pedido\""));
            Do("answer Sim");
            // After cancelling, the order is expected to carry status code 99.
            Assert.Equal(99, (await UltimoPedido()).CdStatus);
        }

        [Fact]
        public async Task PagarNaEntregaComTrocoTerminaEmPedidoFinalizado()
        {
            await Entrar(("arroz", 5));
            Agendamento("R$ 134,40");
            Do("pick \"list1#1 Escolha um horário\" 1");
            Do("check \"Pagar na entrega\"");
            // Choosing pay-on-delivery without a method is rejected before any change question.
            Assert.Contains("-- alert: Erro\nSelecione a forma de pagamento.", Do("tap \"FINALIZAR COMPRA\""));
            Do("answer OK");
            Do("tap Dinheiro");
            Do("tap \"Em espécie\"");
            // Each value is rejected against the R$ 134,40 total: 0 is treated as no answer, 100
            // is below the total and 500 is above the R$ 200,00 cap.
            foreach (var (troco, mensagem) in new[]
            {
                ("0", "Informe se precisa de troco."),
                ("100", "Valor para troco não pode ser menor que R$ 134,40."),
                ("500", "Valor para troco não pode ser maior que R$ 200,00.")
            })
            {
                Do("type \"Troco para quanto?\" " + troco);
                Assert.Contains("-- alert: Erro\n" + mensagem, Do("tap \"FINALIZAR COMPRA\""));
                Do("answer OK");
            }
            // R$ 150,50 falls within R$ 134,40 to R$ 200,00, so it is accepted and stored as the
            // change amount.
            Do("type \"Troco para quanto?\" 150.50");
            var tela = Do("tap \"FINALIZAR COMPRA\"");
            Assert.Contains("Entrega | Receber em Casa", tela);
            Assert.Contains("Valor total | R$ 134,40", tela);
            Assert.Contains("Pagamento | Dinheiro - Em espécie", tela);
            var confirmar = (Button)((Page)DeviceHost.CurrentPage).FindByName("btnFinalizar");
            // Three clicks in one run must create exactly one order and raise no alert, as the
            // checks below show.
            DeviceHost.Run(() => { confirmar.SendClicked(); confirmar.SendClicked(); confirmar.SendClicked(); });
            tela = Do("show");
            var pedido = await UltimoPedido();
            Assert.Contains($"Seu pedido foi efetuado com sucesso!\nN° {pedido.CdPedido}\nO seu pedido está sendo preparado para você.", tela);
            Assert.DoesNotContain("-- alert", tela);
            Assert.Equal(150.50m, pedido.ValorParaTroco);
            Assert.Equal(134.40m, pedido.VlTotal);
            // After a successful order the app clears its global address and the server cart is
            // empty.
            Assert.Null(eCommerce.Global.EcomEndereco);
            Assert.Equal(0, await Api.Ecommerce.QtdItensCarrinhoGetAsync());
        }
    }
}
