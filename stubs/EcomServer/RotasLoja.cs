// Stands in for the app's real backend: catalogue, favourites, store coupons, banners, categories, the cart,
// delivery windows, payment forms, cards, card and PIX transactions, orders and their rating.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Model;
using Newtonsoft.Json.Linq;
using Util;
using static EcomServer.Servidor;

namespace EcomServer
{
    public static class RotasLoja
    {
        public static void Mapear(WebApplication app, Dados d)
        {
            // E12–E17, M09, M13–M16: catalogue.
            app.MapPost("/v2/shop/produto/empresa/{cdEmpresa}/filial/{cdFilial}/GetProdutos", async (int cdFilial, HttpContext h) =>
            {
                d.Sessao(h, out Conta c);
                var f = await Corpo<EcomFiltro>(h) ?? new EcomFiltro();
                var texto = Simples(f.Produto);
                var lista = d.Vitrine(d.Produtos, cdFilial, c).Where(p =>
                    (texto == "" || p.CdProduto.ToString() == texto || texto.Length >= 3 && Simples(p.NmProduto).Contains(texto)) &&
                    (!f.Promocao || p.PrecoPromocao < p.Preco) && (!f.Comprado || p.Comprado) && (!f.Favorito || p.Favorito) &&
                    (f.SecaoCodigo == null || p.cdSubCategoria == f.SecaoCodigo) && (f.SecaoPaiCodigo == null || p.cdCategoria == f.SecaoPaiCodigo));
                return Json(lista);
            });

            app.MapGet("/v2/shop/oferta/empresa/{cdEmpresa}/filial/{cdFilial}/GetProdutos", (int cdFilial, HttpContext h) =>
            {
                d.Sessao(h, out Conta c);
                return Json(d.Vitrine(d.Produtos.Where(p => p.OfertaTV), cdFilial, c));
            });

            app.MapGet("/v2/shop/ofertacupom/empresa/{cdEmpresa}/GetProdutos", (HttpContext h) =>
            {
                d.Sessao(h, out Conta c);
                return Json(d.CuponsLoja.Where(o => o.ValidadeOferta >= DateTime.Today).Select(o => CupomLoja(d, o, c)));
            });

            app.MapGet("/v2/shop/ofertacupom/GetMeusCupons", (HttpContext h) =>
            {
                // The Clube tab asks for them as it opens, a guest's too: a guest has activated none.
                if (!d.Sessao(h, out Conta c))
                    return Json(new EcomProduto[0]);
                return Json(d.CuponsLoja.Where(o => o.ValidadeOferta >= DateTime.Today && c.CuponsAtivados.Contains(o.CdOferta)).Select(o => CupomLoja(d, o, c)));
            });

            app.MapPut("/v2/shop/ofertacupom/{cdOferta}/EAN/{cdProduto}/empresa/{cdEmpresa}/PutAtivar", (int cdOferta, long cdProduto, HttpContext h) =>
            {
                var c = d.Cliente(h);
                var o = d.CuponsLoja.FirstOrDefault(x => x.CdOferta == cdOferta && x.CdProduto == cdProduto && x.ValidadeOferta >= DateTime.Today)
                    ?? throw new Erro("Cupom não encontrado ou vencido.");
                if (!c.CuponsAtivados.Contains(o.CdOferta))
                    c.CuponsAtivados.Add(o.CdOferta);
                return Json("Cupom ativado.");
            });

            app.MapPost("/v2/crm/favoritos/empresa/{cdEmpresa}/PostFavorito/{cdProduto}", (long cdProduto, HttpContext h) =>
            {
                var c = d.Cliente(h);
                d.Produto(cdProduto);
                if (!c.Favoritos.Contains(cdProduto))
                    c.Favoritos.Add(cdProduto);
                return Json(true);
            });

            app.MapDelete("/v2/crm/favoritos/empresa/{cdEmpresa}/DeleteFavorito/{cdProduto}", (long cdProduto, HttpContext h) =>
            {
                d.Cliente(h).Favoritos.Remove(cdProduto);
                return Json(false);
            });

            app.MapGet("/v2/shop/banner/empresa/{cdEmpresa}/tipo/{tipo}/GetBannersApp", (int tipo, HttpContext h) =>
            {
                d.Sessao(h, out _);
                return Json(d.Banners.Where(b => b.cdEcomBannerTipo == tipo));
            });

            app.MapGet("/v2/shop/banner/{cdBanner}/empresa/{cdEmpresa}/filial/{cdFilial}/GetProdutos", (int cdBanner, int cdFilial, HttpContext h) =>
            {
                d.Sessao(h, out Conta c);
                var banner = d.Banners.FirstOrDefault(b => b.cdBanner == cdBanner) ?? throw new Erro("Banner não encontrado.");
                return Json(d.Vitrine(banner.Produtos.Select(d.Produto), cdFilial, c));
            });

            app.MapGet("/v2/shop/categoria/empresa/{cdEmpresa}/GetCategorias", (HttpContext h) =>
            {
                d.Sessao(h, out _);
                foreach (var categoria in d.Categorias)
                    categoria.SubCategorias ??= new List<SubCategoria>();
                return Json(d.Categorias);
            });

            app.MapGet("/v2/shop/categoria/empresa/{cdEmpresa}/filial/{cdFilial}/subcategoria/{cdSubCategoria}/GetProdutos", (int cdFilial, int cdSubCategoria, HttpContext h) =>
            {
                d.Sessao(h, out Conta c);
                return Json(d.Vitrine(d.Produtos.Where(p => p.cdSubCategoria == cdSubCategoria), cdFilial, c));
            });

            // E18–E27: the open cart (its CdPedido becomes the order's number).
            app.MapGet("/shop/cesta/GetQtdItens", (HttpContext h) => Json(d.Cliente(h).Cesta?.Linhas.Count ?? 0));

            app.MapGet("/shop/cesta/GetValorTotal", (HttpContext h) =>
            {
                var c = d.Cliente(h);
                return Json(c.Cesta == null ? 0 : d.Montar(c.Cesta, c).VlTotal);
            });

            app.MapGet("/v2/shop/cesta/getcesta", (HttpContext h) =>
            {
                if (!d.Sessao(h, out Conta c) || c.Cesta == null)
                    return Json(new EcomPedido { CdEmpresa = d.Empresa.Codigo });
                return Json(d.Montar(c.Cesta, c));
            });

            app.MapPost("/shop/cesta/filial/{cdFilial}/PostItem", async (int cdFilial, HttpContext h) =>
            {
                var c = d.Cliente(h);
                var item = await Corpo<EcomProduto>(h) ?? throw new Erro("Informe o produto.");
                if (c.Cesta == null)
                    c.Cesta = NovaCesta(d, c, cdFilial);
                if (c.Cesta.CdFilial != cdFilial)
                    throw new Erro("O carrinho é de outra loja: escolha o endereço novamente.");
                Quantidade(d, c.Cesta, item.CdProduto, item.QtPedido, item.Obs, true);
                return Json(d.Montar(c.Cesta, c).VlTotal);
            });

            app.MapPut("/v2/shop/cesta/PutItem", async (HttpContext h) =>
            {
                var c = d.Cliente(h);
                var item = await Corpo<EcomProduto>(h) ?? throw new Erro("Informe o produto.");
                Quantidade(d, Cesta(c), item.CdProduto, item.QtPedido, item.Obs, false);
                return Json(d.Montar(c.Cesta, c).VlTotal);
            });

            app.MapDelete("/v2/shop/cesta/produto/{cdProduto}/DeleteItem", (long cdProduto, HttpContext h) =>
            {
                var c = d.Cliente(h);
                Cesta(c).Linhas.RemoveAll(l => l.CdProduto == cdProduto);
                return Json(d.Montar(c.Cesta, c).VlTotal);
            });

            app.MapDelete("/shop/cesta/DeleteCesta", (HttpContext h) =>
            {
                var c = d.Cliente(h);
                if (c.Cesta != null)
                {
                    c.Cesta.Linhas.Clear();
                    c.Cesta.Cupom = null;
                }
                return Json("");
            });

            app.MapPost("/v2/shop/cesta/PostCesta", async (HttpContext h) =>
            {
                return Json(Preparar(d, d.Cliente(h), await Corpo<EcomPedidoInfo>(h), true));
            });

            app.MapPut("/v2/shop/cesta/PutCesta", async (HttpContext h) =>
            {
                return Json(Preparar(d, d.Cliente(h), await Corpo<EcomPedidoInfo>(h), false));
            });

            app.MapPost("/v2/shop/cesta/endereco/{cdEndereco}/mantemItens/{mantemItens}/PostCriaNovoCarrinho", async (int cdEndereco, bool mantemItens, HttpContext h) =>
            {
                var c = d.Cliente(h);
                var corpo = await Corpo<JObject>(h) ?? new JObject();
                var info = new EcomPedidoInfo
                {
                    CdFilialEcom = (int?)corpo["cdFilialEcom"] ?? c.Cesta?.CdFilial,
                    CdClienteEndereco = cdEndereco < 0 ? null : cdEndereco,
                    RetiraNaLoja = cdEndereco < 0,
                    EntregaExpressa = c.Cesta != null && c.Cesta.CdEndereco == (cdEndereco < 0 ? null : cdEndereco) && c.Cesta.Expressa
                };
                var antigas = mantemItens && c.Cesta?.CdFilial == info.CdFilialEcom ? c.Cesta.Linhas : new List<Linha>();
                Preparar(d, c, info, true);
                c.Cesta.Linhas.AddRange(antigas);
                var faltaram = new List<string>();
                foreach (var item in Ler<List<EcomProduto>>(corpo["produtos"]?.ToString()) ?? new List<EcomProduto>())
                {
                    try
                    {
                        Quantidade(d, c.Cesta, item.CdProduto, item.QtPedido, item.Obs, true);
                    }
                    catch (Erro)
                    {
                        faltaram.Add(item.NmProduto ?? item.CdProduto.ToString());
                    }
                }
                return Json(faltaram.Count == 0 ? "" : "Produtos indisponíveis não foram incluídos: " + string.Join(", ", faltaram));
            });

            // E28–E36: checkout.
            app.MapGet("/v2/shop/pedido/filial/{cdFilial}/endereco/{cdEndereco}/GetEnderecoJanelasPorDia", (int cdFilial, string cdEndereco, HttpContext h) =>
            {
                d.Cliente(h);
                return Json(Janelas(d, d.Loja(cdFilial), !int.TryParse(cdEndereco, out _))
                    .GroupBy(j => j.DtInicio.Value.Date)
                    .Select(g => new EcomJanelaDeEntrega { Data = g.Key, Janelas = g.ToList() }));
            });

            app.MapGet("/shop/pedido/filial/{cdFilial}/GetPagamentos", (int cdFilial, HttpContext h) =>
            {
                var c = d.Cliente(h);
                var loja = d.Loja(cdFilial);
                var lista = d.Pagamentos.Where(p => !p.Online && loja.Pagamentos.Contains(p.CdFormaPagamento)).ToList();
                if (loja.CartaoOnline)
                {
                    lista.AddRange(c.Cartoes);
                    lista.Add(new EcomPgto { CdFormaPagamento = -999, Online = true, NmFormaPagamento = "Adicionar novo cartão" });
                }
                return Json(lista);
            });

            app.MapGet("/shop/pedido/filial/{cdFilial}/GetPagamentosTransferencias", (int cdFilial, HttpContext h) =>
            {
                d.Cliente(h);
                return Json(d.Loja(cdFilial).Pix ? d.Pagamentos.Where(p => p.CdFormaPagamento == 70) : Enumerable.Empty<EcomPgto>());
            });

            app.MapGet("/shop/filial/{cdFilial}/pagamento/{cdFormaPagamento}/GetParcelamento", (int cdFilial, int cdFormaPagamento, HttpContext h) =>
            {
                d.Cliente(h);
                var loja = d.Loja(cdFilial);
                decimal.TryParse(h.Request.Query["ValorCompra"], NumberStyles.Number, CultureInfo.InvariantCulture, out decimal valor);
                var lista = new List<PagamentoParcela>();
                for (byte n = 1; n <= (cdFormaPagamento == 2 ? loja.MaxParcelas : 1); n++)
                    if (n == 1 || valor / n >= loja.ParcelaMinima)
                        lista.Add(new PagamentoParcela { qtdParcelas = n, Mensagem = $"{n}x de {Dados.Moeda(Dados.R(valor / n))} sem juros" });
                return Json(lista);
            });

            app.MapGet("/v2/crm/descontos/filial/{cdFilial}/GetBeneficiosCliente", (HttpContext h) =>
            {
                var saldo = Dados.R(d.SaldoCashback(d.Cliente(h)));
                return Json(new EcomBeneficioCliente { DescontoValor = saldo, CashBack = saldo });
            });

            app.MapPost("/v2/shop/cesta/PostCalculaBeneficios", async (HttpContext h) =>
            {
                var c = d.Cliente(h);
                var p = d.Montar(Cesta(c), c);
                var pedido = await Corpo<EcomBeneficioCliente>(h);
                var usado = Beneficio(d, c, p, pedido?.DescontoValor ?? 0);
                return Json(new EcomBeneficio
                {
                    VlReserva = Dados.R(p.VlReserva - usado),
                    PrReserva = p.PrReserva ?? 0,
                    vlBeneficios = usado,
                    Beneficios = new EcomBeneficioCliente { DescontoValor = usado, TotalDesconto = usado }
                });
            });

            app.MapPost("/v2/shop/cesta/empresa/{cdEmpresa}/pedido/{cdPedido}/cupom/{txCupom}/PostCupomPromocao", (int cdPedido, string txCupom, HttpContext h) =>
            {
                var c = d.Cliente(h);
                var k = Cesta(c, cdPedido);
                var cupom = d.Cupons.FirstOrDefault(x => string.Equals(x.Codigo, txCupom?.Trim(), StringComparison.OrdinalIgnoreCase) && x.Validade >= DateTime.Today)
                    ?? throw new Erro("Cupom inválido");
                if (d.Montar(k, c).Valor < cupom.ValorMinimo)
                    throw new Erro($"Cupom válido para compras a partir de {Dados.Moeda(cupom.ValorMinimo)}");
                k.Cupom = cupom.Codigo;
                return Json(d.Montar(k, c));
            });

            app.MapDelete("/v2/shop/cesta/empresa/{cdEmpresa}/pedido/{cdPedido}/DeleteCupomPromocao", (int cdPedido, HttpContext h) =>
            {
                var c = d.Cliente(h);
                var k = Cesta(c, cdPedido);
                k.Cupom = null;
                return Json(d.Montar(k, c));
            });

            app.MapPost("/shop/cesta/PostPedidoComInfo", async (HttpContext h) =>
            {
                var c = d.Cliente(h);
                var info = await Corpo<EcomPedidoInfo>(h) ?? new EcomPedidoInfo();
                var k = Cesta(c);
                var loja = d.Loja(k.CdFilial);
                var p = d.Montar(k, c);
                if (p.Itens.Count == 0)
                    throw new Erro("Não é possível finalizar pedido sem itens.");
                if (!p.AtendeuValorMinimoDoPedido)
                    throw new Erro($"O valor mínimo do pedido é {Dados.Moeda(p.VlPedidoMinimo)}.");
                foreach (var linha in k.Linhas)
                {
                    var produto = d.Produto(linha.CdProduto);
                    if (linha.Qt > produto.EstoqueNa(k.CdFilial))
                        throw new Erro($"Quantidade disponível de {produto.NmProduto}: {produto.EstoqueNa(k.CdFilial):0.##}");
                }

                EcomEntrega janela = null;
                var janelas = Janelas(d, loja, k.Retira);
                if (!k.Expressa && janelas.Count > 0)
                {
                    janela = janelas.FirstOrDefault(j => j.CdEntrega == info.CdEntrega)
                        ?? throw new Erro(info.CdEntrega == null ? "Selecione o horário de " + (k.Retira ? "retirada." : "entrega.") : "Esse horário não está mais disponível. Escolha outro.");
                }

                var usado = Beneficio(d, c, p, info.Beneficios?.DescontoValor ?? 0);
                p.VlTotalDescontos += usado;
                var forma = info.CdFormaPagamento ?? 0;
                byte status = 1;
                if (forma == 10 ? p.VlTotal > 0 : forma == 2 ? !loja.CartaoOnline : forma == 70 ? !loja.Pix : !loja.Pagamentos.Contains(forma))
                    throw new Erro("Selecione a forma de pagamento.");
                if (forma == 70 || forma == 2 && string.IsNullOrEmpty(d.TransacoesCartao.GetValueOrDefault(k.CdPedido)?.NSU))
                    status = 2;

                p.cdFormaPagamento = forma;
                p.FormaPagamento = d.NomeForma(forma) + (forma == 3 && !string.IsNullOrEmpty(info.NmTefCartao) ? " - " + info.NmTefCartao : "");
                p.Pagamento = new EcomPgto { CdFormaPagamento = forma, NmFormaPagamento = p.FormaPagamento, CdTefCartao = info.CdTefCartao, NmTefCartao = info.NmTefCartao };
                p.Obs = info.Obs;
                p.AceitaTroca = info.AceitaTroca == 1;
                p.ValorParaTroco = forma == 1 ? info.VlTroco ?? 0 : 0;
                p.Entrega = janela;
                p.HrCombinada = k.Expressa ? DateTime.Now : janela?.DtInicio;
                p.HrCombinadaFim = k.Expressa ? DateTime.Now.AddHours(1) : janela?.DtFim;

                foreach (var linha in k.Linhas)
                    d.Produto(linha.CdProduto).Estoque[k.CdFilial] -= linha.Qt;
                if (usado > 0)
                    d.LancarCashback(c, -usado, $"Utilizado no pedido {p.CdPedido}");
                var pedido = d.Registrar(c, p, status, DateTime.Now);
                pedido.CashbackUsado = usado;
                pedido.BaixouEstoque = true;
                c.Cesta = null;
                return Json(p.CdPedido.ToString());
            });

            // E37–E44: cards, card transactions, PIX.
            app.MapGet("/shop/pagamento/cartao/filial/{cdFilial}/CodBin/{bin}", (string bin, HttpContext h) =>
            {
                d.Cliente(h);
                var b = d.BinDe(Rotinas.RetiraCaracteresNaoNumericos(bin));
                return Json(b == null ? null : new EcomPgto { CdFormaPagamento = 2, Online = true, CdTefCartao = b.CdTefCartao, NmTefCartao = b.NmTefCartao, UrlImagem = b.UrlImagem });
            });

            app.MapPost("/shop/pagamento/cartao/filial/{cdFilial}/PostCartao", async (HttpContext h) =>
            {
                var c = d.Cliente(h);
                var cartao = d.Tokenizar(await Corpo<EcomPgto>(h) ?? new EcomPgto());
                c.Cartoes.RemoveAll(x => x.Numero == cartao.Numero && x.CdTefCartao == cartao.CdTefCartao && x.Validade == cartao.Validade);
                c.Cartoes.Add(cartao);
                return Json("");
            });

            app.MapGet("/shop/pagamento/cartao/GetCartoes", (HttpContext h) =>
                Json(d.Cliente(h).Cartoes.Select(x => new Cartao
                {
                    cdTefCartao = x.CdTefCartao ?? 0,
                    NomeCliente = x.NomeCliente,
                    Numero = x.Numero,
                    Validade = x.Validade.ToString("MM/yyyy"),
                    UrlImagem = x.UrlImagem
                })));

            app.MapDelete("/shop/pagamento/cartao/DeleteCartao", async (HttpContext h) =>
            {
                var c = d.Cliente(h);
                var cartao = await Corpo<Cartao>(h) ?? new Cartao();
                if (c.Cartoes.RemoveAll(x => x.Numero == cartao.Numero && x.CdTefCartao == cartao.cdTefCartao) == 0)
                    throw new Erro("Cartão não encontrado.");
                return Json("");
            });

            app.MapPost("/shop/pagamento/cartao/filial/{cdFilial}/PostTransacao", async (HttpContext h) =>
            {
                var c = d.Cliente(h);
                var t = await Corpo<EcomTransacao>(h) ?? new EcomTransacao();
                var cdPedido = DoCliente(d, c, t.NumeroPedido ?? t.CodigoPedido);
                var cartao = c.Cartoes.FirstOrDefault(x => !string.IsNullOrEmpty(x.Token) && x.Token == t.CartaoCredito?.Token)
                    ?? throw new Erro("Transação não autorizada: cartão não encontrado.");
                if (!System.Text.RegularExpressions.Regex.IsMatch(t.CartaoCredito.CodigoSeguranca ?? "", @"^\d{3}$"))
                    throw new Erro("Transação não autorizada: código de segurança inválido.");
                if (cartao.Validade.AddMonths(1) <= DateTime.Today)
                    throw new Erro("Transação não autorizada: cartão vencido.");
                if ((t.Valor ?? 0) <= 0)
                    throw new Erro("Transação não autorizada: valor inválido.");
                var resposta = new EcomTransacao
                {
                    NumeroPedido = cdPedido.ToString(),
                    CodigoPedido = cdPedido.ToString(),
                    Valor = t.Valor,
                    QtParcelas = t.QtParcelas ?? 1,
                    NSU = Random.Shared.Next(100000, 1000000).ToString(),
                    Autorizacao = Random.Shared.Next(100000, 1000000).ToString(),
                    IdTransacao = Guid.NewGuid().ToString("N"),
                    Retorno = "Transação autorizada",
                    cdOrigem = t.cdOrigem
                };
                d.TransacoesCartao[cdPedido] = resposta;
                return Json(resposta);
            });

            app.MapPost("/shop/pagamento/pix/filial/{cdFilial}/PostTransacao", async (int cdFilial, HttpContext h) =>
            {
                var c = d.Cliente(h);
                var t = await Corpo<EcomTransacao>(h) ?? new EcomTransacao();
                var cdPedido = DoCliente(d, c, t.NumeroPedido ?? t.CodigoPedido);
                if (d.Pedidos.Any(p => p.P.CdPedido == cdPedido && (p.P.CdStatus != 2 || p.P.cdFormaPagamento != 70)))
                    throw new Erro("Este pedido não aguarda pagamento por PIX.");
                var valor = t.PIX?.Valor ?? 0;
                if (valor <= 0)
                    throw new Erro("Valor inválido para o PIX.");
                var id = "PEDIDO" + cdPedido;
                var texto = CopiaECola(d.Empresa.EmailSAC, valor, id);
                var pix = new TransacaoPIX
                {
                    IdTransacao = Guid.NewGuid().ToString("N"),
                    ChavePIX = d.Empresa.EmailSAC,
                    QrCode = Png(texto),
                    Valor = valor,
                    ValidadeMinutos = 30,
                    Data = DateTimeOffset.Now,
                    Tipo = "PIX",
                    Status = "Aguardando pagamento"
                };
                d.CobrancasPix[cdPedido] = pix;
                return Json(new EcomTransacao
                {
                    NumeroPedido = cdPedido.ToString(),
                    CodigoPedido = cdPedido.ToString(),
                    Valor = valor,
                    IdTransacao = pix.IdTransacao,
                    QrCode = pix.QrCode,
                    TextContent = texto,
                    ValidadeMinutos = pix.ValidadeMinutos,
                    dtAguardaPagamento = DateTime.Now.AddMinutes(pix.ValidadeMinutos),
                    PIX = new PagamentoPIX { cdFilial = cdFilial, Valor = valor, Descricao = t.PIX?.Descricao }
                });
            });

            app.MapGet("/shop/pagamento/pix/filial/{cdFilial}/pedido/{cdPedido}/GetPagamentoEfetivado", (int cdPedido, HttpContext h) =>
            {
                var c = d.Cliente(h);
                DoCliente(d, c, cdPedido.ToString());
                return Json(d.CobrancasPix.GetValueOrDefault(cdPedido) ?? new TransacaoPIX { Status = "Sem cobrança", Data = DateTimeOffset.Now });
            });

            app.MapPut("/v2/shop/pedido/{cdPedido}/PutCancelaPedidoPIX", (int cdPedido, HttpContext h) =>
            {
                var c = d.Cliente(h);
                var pedido = d.Pedidos.FirstOrDefault(p => p.Conta == c && p.P.CdPedido == cdPedido) ?? throw new Erro("Pedido não encontrado.");
                if (pedido.P.cdFormaPagamento != 70 || pedido.P.CdStatus != 2)
                    throw new Erro("Somente pedidos PIX aguardando pagamento podem ser cancelados.");
                Dados.Situacao(pedido.P, 99, DateTime.Now);
                foreach (var item in pedido.BaixouEstoque ? pedido.P.Itens : new List<EcomProduto>())
                    d.Produto(item.CdProduto).Estoque[pedido.P.CdFilialEcom] += item.QtPedido;
                if (pedido.CashbackUsado > 0)
                    d.LancarCashback(c, pedido.CashbackUsado, $"Estorno do pedido {cdPedido}");
                if (d.CobrancasPix.TryGetValue(cdPedido, out TransacaoPIX pix))
                    pix.Status = "Cancelado";
                return Json("Pedido cancelado.");
            });

            // E45–E47: orders and their rating.
            app.MapGet("/v2/shop/pedido/GetPedidos", (HttpContext h) =>
            {
                var c = d.Cliente(h);
                var pedidos = d.Pedidos.Where(p => p.Conta == c).OrderByDescending(p => p.P.DtPedido).ThenByDescending(p => p.P.CdPedido).Select(p => p.P);
                return Json(Dados.Pagina(pedidos, h, 5));
            });

            app.MapGet("/shop/pedido/GetPedidoParaAvaliacao", (HttpContext h) =>
            {
                var c = d.Cliente(h);
                return Json(d.Pedidos.Where(p => p.Conta == c && p.P.CdStatus == 8 && !p.Avaliado).Select(p => new EcomPedidoPesquisa
                {
                    cdEmpresa = p.P.CdEmpresa,
                    cdPedido = p.P.CdPedido,
                    cdCliente = c.Cliente.CdCliente.Value
                }));
            });

            app.MapPut("/shop/pedido/PutAvaliaPedido", async (HttpContext h) =>
            {
                var c = d.Cliente(h);
                foreach (var pesquisa in await Corpo<List<EcomPedidoPesquisa>>(h) ?? new List<EcomPedidoPesquisa>())
                {
                    var pedido = d.Pedidos.FirstOrDefault(p => p.Conta == c && p.P.CdPedido == pesquisa.cdPedido);
                    if (pedido != null)
                        pedido.Avaliado = true;
                }
                return Json("");
            });
        }

        static string Simples(string texto)
        {
            var sem = new string((texto ?? "").Trim().Normalize(NormalizationForm.FormD)
                .Where(ch => CharUnicodeInfo.GetUnicodeCategory(ch) != UnicodeCategory.NonSpacingMark).ToArray());
            return sem.ToLowerInvariant();
        }

        static EcomProduto CupomLoja(Dados d, CupomLoja o, Conta c)
        {
            var v = d.Vitrine(d.Produto(o.CdProduto), 0, c);
            v.CdOferta = o.CdOferta;
            v.PrecoPromocao = o.PrecoPromocao;
            v.PrOferta = o.PrOferta;
            v.QtOferta = o.QtOferta;
            v.ValidadeOferta = o.ValidadeOferta;
            v.InFracionado = o.InFracionado;
            v.OfertaAtivada = c?.CuponsAtivados.Contains(o.CdOferta) ?? false;
            return v;
        }

        static Cesta Cesta(Conta c, int? cdPedido = null)
        {
            if (c.Cesta == null || cdPedido != null && c.Cesta.CdPedido != cdPedido)
                throw new Erro("Carrinho não encontrado.");
            return c.Cesta;
        }

        // A cart for a branch when an item arrives before any address was chosen: the first address it serves, else pick-up.
        static Cesta NovaCesta(Dados d, Conta c, int cdFilial)
        {
            var loja = d.Loja(cdFilial);
            var endereco = c.Enderecos.FirstOrDefault(e => loja.Atende(e.Cep));
            return new Cesta { CdPedido = d.Sequencia(), CdFilial = cdFilial, CdEndereco = endereco?.CdEndereco, Retira = endereco == null };
        }

        static void Quantidade(Dados d, Cesta k, long cdProduto, decimal qt, string obs, bool somar)
        {
            var p = d.Produto(cdProduto);
            var linha = k.Linhas.FirstOrDefault(l => l.CdProduto == cdProduto);
            var nova = (somar ? linha?.Qt ?? 0 : 0) + qt;
            if (nova <= 0)
            {
                k.Linhas.Remove(linha);
                return;
            }
            if (k.Expressa && !p.Expressa)
                throw new Erro($"{p.NmProduto} não está disponível para entrega expressa.");
            if (nova > p.EstoqueNa(k.CdFilial))
                throw new Erro($"Quantidade disponível: {p.EstoqueNa(k.CdFilial):0.##}");
            if (linha == null)
                k.Linhas.Add(linha = new Linha { CdProduto = cdProduto });
            linha.Qt = nova;
            if (obs != null)
                linha.Obs = obs;
        }

        // E25/E26: opens (or changes) the cart for an address or a pick-up store of a branch.
        static string Preparar(Dados d, Conta c, EcomPedidoInfo i, bool nova)
        {
            if (i == null)
                throw new Erro("Informe o endereço.");
            var loja = d.Loja(i.CdFilialEcom ?? 0);
            var retira = i.RetiraNaLoja ?? i.CdClienteEndereco == null;
            var expressa = !retira && (i.EntregaExpressa ?? false);
            if (retira && !loja.Retirada)
                throw new Erro("Esta loja não faz retirada de pedidos.");
            if (!retira)
            {
                var endereco = c.Enderecos.FirstOrDefault(e => e.CdEndereco == i.CdClienteEndereco) ?? throw new Erro("Endereço não encontrado.");
                if (!loja.Atende(endereco.Cep, expressa))
                    throw new Erro("Infelizmente esse endereço ainda não é atendido por nenhuma de nossas lojas!");
            }
            var k = nova || c.Cesta == null || c.Cesta.CdFilial != loja.cdFilialEcom ? new Cesta { CdPedido = d.Sequencia(), CdFilial = loja.cdFilialEcom } : c.Cesta;
            if (expressa && k.Linhas.Any(l => !d.Produto(l.CdProduto).Expressa))
                throw new Erro("Existem produtos no carrinho que não são de Entrega expressa.");
            k.CdEndereco = retira ? null : i.CdClienteEndereco;
            k.Retira = retira;
            k.Expressa = expressa;
            c.Cesta = k;
            return "";
        }

        // Delivery (or pick-up) windows of the next days: future ones with room left.
        static List<EcomEntrega> Janelas(Dados d, Loja loja, bool retirada)
        {
            var agora = DateTime.Now;
            var lista = new List<EcomEntrega>();
            for (int n = 0; n < 5; n++)
            {
                var dia = agora.Date.AddDays(n);
                foreach (var j in loja.Janelas.Where(j => j.Retirada == retirada && j.Dias.Contains((int)dia.DayOfWeek)))
                {
                    var e = new EcomEntrega
                    {
                        CdJanela = j.CdJanela,
                        CdEntrega = int.Parse(dia.ToString("yyMMdd")) * 100 + j.CdJanela,
                        DiaSemana = (int)dia.DayOfWeek,
                        DtInicio = dia + TimeSpan.Parse(j.Inicio),
                        DtFim = dia + TimeSpan.Parse(j.Fim),
                        TxJanela = $"{j.Inicio} às {j.Fim}"
                    };
                    var ocupadas = d.Pedidos.Count(p => p.P.Entrega?.CdEntrega == e.CdEntrega && p.P.CdFilialEcom == loja.cdFilialEcom && p.P.CdStatus != 99);
                    if (e.DtInicio > agora.AddHours(1) && ocupadas < j.Capacidade)
                        lista.Add(e);
                }
            }
            return lista;
        }

        // The discount/cashback balance a customer may use on the cart: at most the products' value, freight excluded.
        static decimal Beneficio(Dados d, Conta c, EcomPedido p, decimal pedido)
        {
            return Dados.R(Math.Max(0, Math.Min(pedido, Math.Min(d.SaldoCashback(c), p.Valor - p.VlTotalDescontos))));
        }

        static int DoCliente(Dados d, Conta c, string numero)
        {
            int.TryParse(numero, out int cdPedido);
            if (c.Cesta?.CdPedido != cdPedido && !d.Pedidos.Any(p => p.Conta == c && p.P.CdPedido == cdPedido))
                throw new Erro("Pedido não encontrado.");
            return cdPedido;
        }

        // PIX "copia e cola" (EMV fields with CRC16) and a small PNG drawn from it, standing in for its QR code.
        static string CopiaECola(string chave, decimal valor, string id)
        {
            string C(string campo, string v) => campo + v.Length.ToString("00") + v;
            var s = C("00", "01") + C("26", C("00", "br.gov.bcb.pix") + C("01", chave)) + C("52", "0000") + C("53", "986")
                + C("54", valor.ToString("0.00", CultureInfo.InvariantCulture)) + C("58", "BR") + C("59", "VALVALIA") + C("60", "SAO PAULO")
                + C("62", C("05", id)) + "6304";
            int crc = 0xFFFF;
            foreach (var b in Encoding.UTF8.GetBytes(s))
            {
                crc ^= b << 8;
                for (int i = 0; i < 8; i++)
                    crc = ((crc & 0x8000) != 0 ? crc << 1 ^ 0x1021 : crc << 1) & 0xFFFF;
            }
            return s + crc.ToString("X4");
        }

        static string Png(string texto)
        {
            const int modulos = 25, escala = 4, lado = modulos * escala;
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes(texto));
            var linhas = new MemoryStream();
            for (int y = 0; y < lado; y++)
            {
                linhas.WriteByte(0);
                for (int x = 0; x < lado; x++)
                {
                    int i = y / escala * modulos + x / escala;
                    linhas.WriteByte((hash[i / 8 % hash.Length] >> i % 8 & 1) == 1 ? (byte)0 : (byte)255);
                }
            }
            var compactado = new MemoryStream();
            using (var z = new ZLibStream(compactado, CompressionLevel.Optimal, true))
                z.Write(linhas.ToArray());
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Bloco(png, "IHDR", new byte[] { 0, 0, 0, lado, 0, 0, 0, lado, 8, 0, 0, 0, 0 });
            Bloco(png, "IDAT", compactado.ToArray());
            Bloco(png, "IEND", new byte[0]);
            return Convert.ToBase64String(png.ToArray());
        }

        static void Bloco(Stream png, string tipo, byte[] dados)
        {
            var corpo = Encoding.ASCII.GetBytes(tipo).Concat(dados).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (var b in corpo)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc >> 1) ^ (0xEDB88320 & (0u - (crc & 1)));
            }
            crc = ~crc;
            png.Write(BitConverter.GetBytes(dados.Length).Reverse().ToArray());
            png.Write(corpo);
            png.Write(BitConverter.GetBytes(crc).Reverse().ToArray());
        }
    }
}
