/*
 * A modal checkout confirmation that lists the summary entries it receives and, when confirmed,
 * may charge an online payment, then submits the order and opens a result page. Online payment
 * code 2 sends a card transaction with an optional device session id as fingerprint. Code 70 sends
 * a PIX transaction, and its response is passed to the PIX order page. Any other payment code
 * makes no payment call and only submits the order. While a confirmation is in progress, the
 * running activity indicator makes further taps do nothing.
 */
using System;
using System.Collections.Generic;
using Api;
using Model;
using Util;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Finalizacao : ContentPage
    {
        /// <summary>
        /// The cart's payment, delivery and totals feed both the payment transaction and the order
        /// info sent afterwards.
        /// </summary>
        private readonly EcomPedido _carrinho;
        /// <summary>
        /// Installment count copied into either transaction; it may be null.
        /// </summary>
        private byte? QtdParcelas;
        /// <summary>
        /// For card payments this is fetched when null, and the same value later supplies the order
        /// info's benefits.
        /// </summary>
        private EcomBeneficio _beneficio;
        private string IdSessaoClearSale;

        /// <summary>
        /// The finalizar pairs become the items source of layout; the background is black at 0.5
        /// alpha, so the page behind stays visible.
        /// </summary>
        public Finalizacao(EcomPedido carrinho, Dictionary<string, string> finalizar, byte? qtdParcelas, EcomBeneficio beneficio)
        {
            InitializeComponent();
            _carrinho = carrinho;
            QtdParcelas = qtdParcelas;
            _beneficio = beneficio;
            BackgroundColor = new Color(0, 0, 0, 0.5);
            BindableLayout.SetItemsSource(layout, finalizar);
        }

        /// <summary>
        /// Pops the topmost modal; the other handlers call it without awaiting to close this page
        /// before they navigate.
        /// </summary>
        private async void FecharModal_Clicked(object sender, EventArgs e)
        {
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }

        private async void Finalizar_Clicked(object sender, EventArgs e)
        {
            // The handler is async void and can fire again during the awaits below, so a running
            // indicator means a submission is already under way.
            if (ActivityIndicator.IsRunning)
                return;

            try
            {
                ActivityIndicator.IsVisible = true;
                ActivityIndicator.IsRunning = true;

                EcomTransacao transacaoPix = null;
                bool outstanding = false;
                if (_carrinho.Pagamento.Online)
                {
                    // When Global.ClearSale is null the fingerprint stays null; otherwise one new
                    // session id is used both for device collection and as the fingerprint.
                    if (_carrinho.Pagamento.CdFormaPagamento == 2)
                    {
                        string fingerprint = null;
                        if (Global.ClearSale != null)
                        {
                            string idSessao = Global.ClearSale.GenerateSessionId();
                            Global.ClearSale.CollectDeviceInformation(idSessao);
                            fingerprint = idSessao;
                        }

                        if (_beneficio == null)
                        {
                            _beneficio = await Ecommerce.CalculaBeneficiosPostAsync(null);
                        }
                        // Valor falls back in order: benefit reservation value, then cart
                        // reservation value, then cart Valor; with no benefit and no cart
                        // reservation it is the cart Valor.
                        EcomTransacao transacao = new EcomTransacao
                        {
                            Valor = _beneficio?.VlReserva ?? _carrinho?.VlReserva ?? _carrinho.Valor,
                            QtParcelas = QtdParcelas,
                            CodigoPedido = _carrinho.CdPedido.ToString(),
                            NumeroPedido = _carrinho.CdPedido.ToString(),
                            cdOrigem = 1,
                            Fingerprint = fingerprint
                        };


                        transacao.CartaoCredito = new EcomPgto
                        {
                            CdTefCartao = _carrinho.Pagamento.CdTefCartao,
                            Token = _carrinho.Pagamento.Token,
                            CodigoSeguranca = _carrinho.Pagamento.CodigoSeguranca
                        };

                        EcomTransacao transacaoEnviada = await Ecommerce.EnviaTransacaoPostAsync(Global.EcomEndereco.CdFilialEcom, transacao);
                        // A null response or an empty NSU marks the payment as outstanding; the
                        // order is still submitted and the flag is shown by PedidoFinalizado.
                        outstanding = string.IsNullOrEmpty(transacaoEnviada?.NSU);
                    }
                    else if (_carrinho.Pagamento.CdFormaPagamento == 70)
                    {
                        // The PIX amount is the cart's VlTotal, while the enclosing transaction
                        // carries VlReserva.
                        PagamentoPIX pix = new PagamentoPIX
                        {
                            Valor = _carrinho.VlTotal,
                            Descricao = $"Pagamento via PIX: Pedido {_carrinho.CdPedido}"
                        };

                        EcomTransacao transacao = new EcomTransacao
                        {
                            Valor = _carrinho.VlReserva,
                            QtParcelas = QtdParcelas,
                            CodigoPedido = _carrinho.CdPedido.ToString(),
                            NumeroPedido = _carrinho.CdPedido.ToString(),
                            cdOrigem = 2,
                            PIX = pix
                        };

                        transacao.CartaoCredito = new EcomPgto
                        {
                            CdTefCartao = _carrinho.Pagamento.CdTefCartao,
                            Token = _carrinho.Pagamento.Token,
                            CodigoSeguranca = _carrinho.Pagamento.CodigoSeguranca
                        };

                        // Branch code 0 is sent when there is no current e-commerce address.
                        transacaoPix = await Ecommerce.EnviaTransacaoPixPostAsync(Global.EcomEndereco?.CdFilialEcom ?? 0, transacao);
                        // The PIX response is kept even when its NSU is empty, because the PIX
                        // order page receives it below.
                        outstanding = string.IsNullOrEmpty(transacaoPix?.NSU);
                    }
                }

                // Built from the cart on every path, whether or not a payment was sent;
                // AceitaTroca is converted to an int.
                EcomPedidoInfo pedidoInfo = new EcomPedidoInfo
                {
                    VlFrete = _carrinho.VlFrete,
                    AceitaTroca = Convert.ToInt32(_carrinho.AceitaTroca),
                    RetiraNaLoja = _carrinho.RetiraNaLoja,
                    CdFormaPagamento = _carrinho.Pagamento.CdFormaPagamento,
                    NmFormaPagamento = _carrinho.Pagamento.NmFormaPagamento,
                    CdTefCartao = _carrinho.Pagamento.CdTefCartao,
                    NmTefCartao = _carrinho.Pagamento.NmTefCartao,
                    VlTroco = _carrinho.ValorParaTroco,
                    Obs = _carrinho.Obs,
                    CdEntrega = _carrinho.Entrega?.CdEntrega,
                    CdJanela = _carrinho.Entrega?.CdJanela,
                    HrCombinada = _carrinho.Entrega?.DtInicio,
                    HrCombinadaFim = _carrinho.Entrega?.DtFim,
                    cdOrigem = 1,
                    Beneficios = _beneficio?.Beneficios,
                    EntregaExpressa = _carrinho.inEntregaExpressa
                };
                await Ecommerce.EfetuarPedidoComInfoPostAsync(pedidoInfo);

                // Both branches clear the current address and close the modal before navigating;
                // only PIX orders go to the PIX order page.
                if (_carrinho.Pagamento.CdFormaPagamento == 70)
                {
                    Global.EcomEndereco = null;
                    FecharModal_Clicked(null, null);
                    await Global.NavigationService.NavigateToPedidoPix(_carrinho.CdPedido, transacaoPix, _carrinho.CdFilialEcom);
                }
                else
                {
                    Global.EcomEndereco = null;
                    FecharModal_Clicked(null, null);
                    await Application.Current.MainPage.Navigation.PushAsync(new PedidoFinalizado(_carrinho.CdPedido, outstanding));
                }
                transacaoPix = null;
            }
            catch (Exception ex)
            {
                // Any failure in payment, submission or navigation is shown as a message, and the
                // page stays open for another attempt.
                await Global.MessageService.ShowMessageAsync($@"{ex.Message}", "Erro");
            }
            finally
            {
                // Stopping the indicator lets the confirm button work again.
                ActivityIndicator.IsRunning = false;
            }
        }

        private async void TermosCondicoes_Tapped(object sender, EventArgs e)
        {
            // Closes this modal before opening the terms page.
            FecharModal_Clicked(null, null);
            await Global.NavigationService.NavigateToTermosDeUso();
        }
    }
}
