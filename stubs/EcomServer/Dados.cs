// Stands in for the app's real backend: its data (seeded from dados.json, then kept in memory) and the rules
// shared by the routes: sessions, catalogue per branch, the cart's totals, orders, points and cashback ledgers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http;
using Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Util;

namespace EcomServer
{
    public class Loja : Filial
    {
        public List<long[]> Ceps { get; set; } = new List<long[]>();
        public List<long[]> CepsExpressa { get; set; } = new List<long[]>();
        public bool Retirada { get; set; }
        public decimal VlFrete { get; set; }
        public decimal FreteGratisAcima { get; set; }
        public decimal PedidoMinimo { get; set; }
        public decimal PrReserva { get; set; }
        public decimal VlEntregaExpressa { get; set; }
        public string ObsEntregaExpressa { get; set; }
        public List<int> Pagamentos { get; set; } = new List<int>();
        public bool CartaoOnline { get; set; }
        public bool Pix { get; set; }
        public int MaxParcelas { get; set; } = 1;
        public decimal ParcelaMinima { get; set; }
        public List<Janela> Janelas { get; set; } = new List<Janela>();

        public bool Atende(string cep, bool expressa = false)
        {
            long.TryParse(Rotinas.RetiraCaracteresNaoNumericos(cep), out long n);
            return (expressa ? CepsExpressa : Ceps).Any(f => n >= f[0] && n <= f[1]);
        }
    }

    public class Janela
    {
        public int CdJanela { get; set; }
        public int[] Dias { get; set; }
        public string Inicio { get; set; }
        public string Fim { get; set; }
        public int Capacidade { get; set; }
        public bool Retirada { get; set; }
    }

    public class Produto
    {
        public long CdProduto { get; set; }
        public string NmProduto { get; set; }
        public string Marca { get; set; }
        public string Pais { get; set; }
        public int cdCategoria { get; set; }
        public int cdSubCategoria { get; set; }
        public decimal Preco { get; set; }
        public decimal? PrecoPromocao { get; set; }
        public DateTime FimPromocao { get; set; }
        public decimal Fracionamento { get; set; }
        public string TxtFracionamento { get; set; }
        public string[] Restricoes { get; set; }
        public bool Expressa { get; set; }
        public bool OfertaTV { get; set; }
        public string Descricao { get; set; }
        public Dictionary<int, decimal> Estoque { get; set; } = new Dictionary<int, decimal>();

        public decimal EstoqueNa(int filial)
        {
            if (filial == 0)
                return Estoque.Values.DefaultIfEmpty(0).Max();
            return Estoque.TryGetValue(filial, out decimal qt) ? qt : 0;
        }
    }

    public class Banner : EcomBanner
    {
        public List<long> Produtos { get; set; } = new List<long>();
    }

    public class Brinde : BrindeEmpresa
    {
        public int CdBrindeGrupo { get; set; }
    }

    public class CupomLoja
    {
        public int CdOferta { get; set; }
        public long CdProduto { get; set; }
        public decimal? PrecoPromocao { get; set; }
        public decimal PrOferta { get; set; }
        public decimal QtOferta { get; set; }
        public DateTime ValidadeOferta { get; set; }
        public bool InFracionado { get; set; }
    }

    public class CupomPromocao
    {
        public string Codigo { get; set; }
        public decimal? Percentual { get; set; }
        public decimal? Valor { get; set; }
        public decimal ValorMinimo { get; set; }
        public DateTime Validade { get; set; }
    }

    public class Bin
    {
        public string Prefixo { get; set; }
        public int CdTefCartao { get; set; }
        public string NmTefCartao { get; set; }
        public string UrlImagem { get; set; }
    }

    public class Cesta
    {
        public int CdPedido { get; set; }
        public int CdFilial { get; set; }
        public int? CdEndereco { get; set; }
        public bool Retira { get; set; }
        public bool Expressa { get; set; }
        public string Cupom { get; set; }
        public List<Linha> Linhas { get; set; } = new List<Linha>();
    }

    public class Linha
    {
        public long CdProduto { get; set; }
        public decimal Qt { get; set; }
        public string Obs { get; set; }
    }

    public class Pedido
    {
        public EcomPedido P { get; set; }
        public Conta Conta { get; set; }
        public decimal CashbackUsado { get; set; }
        public bool Avaliado { get; set; }
        public bool BaixouEstoque { get; set; }
    }

    public class PedidoSemente
    {
        public int CdPedido { get; set; }
        public int CdFilialEcom { get; set; }
        public int? CdEndereco { get; set; }
        public DateTime Data { get; set; }
        public byte CdStatus { get; set; }
        public int CdFormaPagamento { get; set; }
        public Dictionary<long, decimal> Itens { get; set; }
        public bool Avaliado { get; set; }
    }

    public class Conta
    {
        public string Senha { get; set; }
        public Cliente Cliente { get; set; }
        public bool Excluida { get; set; }
        public List<Endereco> Enderecos { get; set; } = new List<Endereco>();
        public List<long> Favoritos { get; set; } = new List<long>();
        public List<EcomPgto> Cartoes { get; set; } = new List<EcomPgto>();
        public List<int> CuponsAtivados { get; set; } = new List<int>();
        public List<Extrato> Pontos { get; set; } = new List<Extrato>();
        public List<Cashback> Cashback { get; set; } = new List<Cashback>();
        public List<DescontoEmAberto> Descontos { get; set; } = new List<DescontoEmAberto>();
        public List<DescontosUsados> DescontosUsados { get; set; } = new List<DescontosUsados>();
        public List<BrindeCliente> Brindes { get; set; } = new List<BrindeCliente>();
        public List<Notificacao> Notificacoes { get; set; } = new List<Notificacao>();
        public List<Transacao> Transacoes { get; set; } = new List<Transacao>();
        public List<PedidoSemente> Pedidos { get; set; } = new List<PedidoSemente>();
        [JsonIgnore]
        public Cesta Cesta { get; set; }

        public string Id => Cliente.CdCliente.ToString();
    }

    public class Dados
    {
        public Empresa Empresa { get; set; }
        public string ConvidadoNome { get; set; }
        public string ConvidadoSenha { get; set; }
        public decimal PrCashback { get; set; }
        public Dictionary<int, string> Paginas { get; set; }
        public List<Loja> Lojas { get; set; }
        public List<Categoria> Categorias { get; set; }
        public List<Produto> Produtos { get; set; }
        public List<Banner> Banners { get; set; }
        public List<CupomLoja> CuponsLoja { get; set; }
        public List<CupomPromocao> Cupons { get; set; }
        public List<BrindeGrupo> Grupos { get; set; }
        public List<Brinde> Brindes { get; set; }
        public List<EcomPgto> Pagamentos { get; set; }
        public List<Bin> Bins { get; set; }
        public List<Correio> Ceps { get; set; }
        public List<Municipio> Municipios { get; set; }
        public List<Conta> Contas { get; set; }

        [JsonIgnore] public Dictionary<string, Conta> Tokens { get; } = new Dictionary<string, Conta>();
        [JsonIgnore] public List<Pedido> Pedidos { get; } = new List<Pedido>();
        [JsonIgnore] public Dictionary<int, EcomTransacao> TransacoesCartao { get; } = new Dictionary<int, EcomTransacao>();
        [JsonIgnore] public Dictionary<int, TransacaoPIX> CobrancasPix { get; } = new Dictionary<int, TransacaoPIX>();
        [JsonIgnore] public Dictionary<string, JObject> Dispositivos { get; } = new Dictionary<string, JObject>();
        int sequencia = 10000;

        public static readonly CultureInfo PtBr = new CultureInfo("pt-BR");
        public static readonly Dictionary<byte, string> NomesStatus = new Dictionary<byte, string>
        {
            [1] = "Recebido", [2] = "Aguardando pagamento", [8] = "Entregue", [99] = "Cancelado"
        };

        public static Dados Carregar(string arquivo)
        {
            var texto = Regex.Replace(File.ReadAllText(arquivo), "\"@(-?\\d+)\"",
                m => "\"" + DateTime.Today.AddDays(int.Parse(m.Groups[1].Value)).AddHours(10).ToString("s") + "\"");
            var d = Servidor.Ler<Dados>(texto);
            foreach (var b in d.Banners)
                b.qtProdutos = b.Produtos.Count;
            foreach (var c in d.Contas)
            {
                c.Senha = Rotinas.SHA1(c.Senha);
                c.Cliente.CdCliente ??= Guid.NewGuid();
                c.Cliente.CdEmpresa = d.Empresa.Codigo;
                foreach (var e in c.Enderecos)
                {
                    e.CdCliente = c.Id;
                    e.CdFilialEcom = d.LojaDoCep(e.Cep)?.cdFilialEcom;
                }
                c.Cartoes = c.Cartoes.Select(k => d.Tokenizar(k)).ToList();
                foreach (var s in c.Pedidos)
                {
                    var cesta = new Cesta { CdPedido = s.CdPedido, CdFilial = s.CdFilialEcom, CdEndereco = s.CdEndereco, Retira = s.CdEndereco == null };
                    cesta.Linhas = s.Itens.Select(i => new Linha { CdProduto = i.Key, Qt = i.Value }).ToList();
                    var p = d.Montar(cesta, c);
                    p.cdFormaPagamento = s.CdFormaPagamento;
                    p.FormaPagamento = d.NomeForma(s.CdFormaPagamento);
                    d.Registrar(c, p, s.CdStatus, s.Data).Avaliado = s.Avaliado;
                }
                c.Pontos = c.Pontos.OrderBy(x => x.Data).ToList();
                c.Cashback = c.Cashback.OrderBy(x => x.Data).ToList();
                int pontos = 0;
                decimal cashback = 0;
                foreach (var x in c.Pontos)
                {
                    x.CdCliente = c.Id;
                    x.Numero = d.Sequencia();
                    x.SaldoPontosFinal = pontos += x.Quantidade;
                }
                foreach (var x in c.Cashback)
                {
                    x.cdCliente = c.Cliente.CdCliente.Value;
                    x.nrLancamento = d.Sequencia();
                    x.SaldoCashBackFinal = cashback += x.Valor ?? 0;
                }
                foreach (var x in c.Descontos)
                    x.CdCliente = c.Id;
                foreach (var x in c.DescontosUsados)
                    x.CdCliente = c.Id;
                foreach (var x in c.Transacoes)
                    x.cdCliente = c.Cliente.CdCliente.Value;
            }
            return d;
        }

        public int Sequencia()
        {
            return ++sequencia;
        }

        public static decimal R(decimal valor)
        {
            return Math.Round(valor, 2);
        }

        public static string Moeda(decimal valor)
        {
            return "R$ " + valor.ToString("N2", PtBr);
        }

        public static List<T> Pagina<T>(IEnumerable<T> lista, HttpContext h, int porPagina)
        {
            int.TryParse(h.Request.Query["Pagina"], out int pagina);
            if (int.TryParse(h.Request.Query["quantidadePorpagina"], out int n) && n > 0)
                porPagina = n;
            return lista.Skip((Math.Max(pagina, 1) - 1) * porPagina).Take(porPagina).ToList();
        }

        // Sessions: "Authorization: Bearer TOKEN"; a guest's token maps to no account.
        public bool Sessao(HttpContext h, out Conta conta)
        {
            var token = h.Request.Headers.Authorization.ToString();
            token = token.StartsWith("Bearer ") ? token.Substring(7).Trim() : token.Trim();
            if (!Tokens.TryGetValue(token, out conta))
                throw new Erro("Sessão expirada, faça o login novamente.", 401);
            return conta != null;
        }

        public Conta Cliente(HttpContext h)
        {
            if (!Sessao(h, out Conta conta))
                throw new Erro("Faça o login ou cadastre-se para usar esta opção.");
            return conta;
        }

        public Conta Logar(string emailOuCpf, string cpf, string senha)
        {
            var conta = PorLogin(emailOuCpf, cpf);
            if (conta == null || !string.Equals(conta.Senha, senha, StringComparison.OrdinalIgnoreCase))
                throw new Erro("E-mail/CPF ou senha inválidos");
            return conta;
        }

        public string NovoToken(Conta conta)
        {
            var token = Guid.NewGuid().ToString("N");
            Tokens[token] = conta;
            return token;
        }

        public Conta PorCpf(string cpf)
        {
            cpf = Rotinas.RetiraCaracteresNaoNumericos(cpf);
            return Contas.FirstOrDefault(c => !c.Excluida && Rotinas.RetiraCaracteresNaoNumericos(c.Cliente.Cpf) == cpf);
        }

        public Conta PorEmail(string email)
        {
            email = (email ?? "").Trim();
            return email == "" ? null : Contas.FirstOrDefault(c => !c.Excluida && string.Equals(c.Cliente.Email, email, StringComparison.OrdinalIgnoreCase));
        }

        // A log-in: the CPF/CNPJ given, or the text itself when it is no e-mail but holds 11 digits or more; else the e-mail.
        public Conta PorLogin(string emailOuCpf, string cpf = null)
        {
            if (emailOuCpf != null && !emailOuCpf.Contains('@') && Rotinas.RetiraCaracteresNaoNumericos(emailOuCpf).Length >= 11)
                cpf = emailOuCpf;
            return Rotinas.RetiraCaracteresNaoNumericos(cpf) != "" ? PorCpf(cpf) : PorEmail(emailOuCpf);
        }

        public Loja Loja(int cdFilial)
        {
            return Lojas.FirstOrDefault(l => l.cdFilialEcom == cdFilial) ?? throw new Erro("Loja não encontrada.");
        }

        public Loja LojaDoCep(string cep)
        {
            return Lojas.FirstOrDefault(l => l.Atende(cep));
        }

        public Produto Produto(long cdProduto)
        {
            return Produtos.FirstOrDefault(p => p.CdProduto == cdProduto) ?? throw new Erro("Produto não encontrado.");
        }

        public string NomeForma(int cdFormaPagamento)
        {
            return cdFormaPagamento switch
            {
                2 => "Cartão de crédito",
                10 => "Não necessita de pagamento",
                _ => Pagamentos.FirstOrDefault(p => p.CdFormaPagamento == cdFormaPagamento)?.NmFormaPagamento ?? "Outros"
            };
        }

        // A product as the app sees it in a branch (0 = no branch chosen yet: reference price, largest stock).
        public EcomProduto Vitrine(Produto p, int filial, Conta c)
        {
            var qt = c?.Cesta != null && c.Cesta.CdFilial == filial ? c.Cesta.Linhas.FirstOrDefault(l => l.CdProduto == p.CdProduto)?.Qt ?? 0 : 0;
            var promocao = p.PrecoPromocao != null && p.FimPromocao >= DateTime.Today;
            var categoria = Categorias.FirstOrDefault(x => x.cdEcomCategoria == p.cdCategoria);
            return new EcomProduto
            {
                CdEmpresa = Empresa.Codigo,
                CdFilialEcom = filial,
                CdProduto = p.CdProduto,
                NmProduto = p.NmProduto,
                CdSecao = p.cdCategoria,
                Preco = p.Preco,
                PrecoPromocao = promocao ? p.PrecoPromocao : null,
                ValidadeOferta = promocao ? p.FimPromocao : default,
                Comprado = c != null && Pedidos.Any(x => x.Conta == c && x.P.CdStatus != 99 && x.P.Itens.Any(i => i.CdProduto == p.CdProduto)),
                Favorito = c?.Favoritos.Contains(p.CdProduto) ?? false,
                Restricoes = p.Restricoes ?? new string[0],
                QtPedido = qt,
                QtCarrinho = qt,
                Fracionamento = p.Fracionamento,
                TxtFracionamento = p.TxtFracionamento,
                InFracionado = p.Fracionamento != 0 && p.Fracionamento != 1,
                UrlFoto = $"https://ecommidia.example/{Empresa.Codigo}/produtos/{p.CdProduto}.png",
                Pais = p.Pais,
                Marca = p.Marca,
                cdCategoria = p.cdCategoria,
                cdSubCategoria = p.cdSubCategoria,
                Categoria = categoria?.nmCategoria,
                qtDisponivel = p.EstoqueNa(filial),
                inEntregaExpressa = p.Expressa,
                Descricao = p.Descricao
            };
        }

        public List<EcomProduto> Vitrine(IEnumerable<Produto> produtos, int filial, Conta c)
        {
            if (filial != 0)
                Loja(filial);
            return produtos.Where(p => filial == 0 || p.Estoque.ContainsKey(filial)).Select(p => Vitrine(p, filial, c)).ToList();
        }

        // The cart (or an order being made of it) with its totals, freight, coupon, points and card reserve.
        public EcomPedido Montar(Cesta k, Conta c)
        {
            var loja = Loja(k.CdFilial);
            var itens = k.Linhas.Select((l, i) =>
            {
                var v = Vitrine(Produto(l.CdProduto), k.CdFilial, c);
                v.NrItem = i + 1;
                v.QtPedido = v.QtCarrinho = l.Qt;
                v.Obs = l.Obs;
                return v;
            }).ToList();
            var valor = R(itens.Sum(i => i.VlTotal));

            decimal desconto = 0;
            string resposta = null;
            var cupom = Cupons.FirstOrDefault(x => string.Equals(x.Codigo, k.Cupom, StringComparison.OrdinalIgnoreCase));
            if (cupom != null && valor >= cupom.ValorMinimo)
            {
                desconto = Math.Min(valor, R(cupom.Valor ?? valor * (cupom.Percentual ?? 0) / 100));
                resposta = $"Cupom {cupom.Codigo} aplicado: desconto de {Moeda(desconto)}.";
            }
            else if (cupom != null)
                resposta = $"O cupom {cupom.Codigo} vale para compras a partir de {Moeda(cupom.ValorMinimo)}.";

            var entrega = !k.Retira && !k.Expressa;
            var freteGratis = entrega && valor >= loja.FreteGratisAcima;
            var frete = itens.Count == 0 || k.Retira ? 0 : k.Expressa ? loja.VlEntregaExpressa : freteGratis ? 0 : loja.VlFrete;
            var pesados = itens.Where(i => i.InFracionado).Sum(i => i.VlTotal);
            var endereco = c.Enderecos.FirstOrDefault(e => e.CdEndereco == k.CdEndereco);

            var p = new EcomPedido
            {
                CdEmpresa = Empresa.Codigo,
                CdFilialEcom = k.CdFilial,
                CdPedido = k.CdPedido,
                CdCliente = c.Id,
                Loja = loja.AppNome,
                Itens = itens,
                Valor = valor,
                VlFrete = frete,
                VlTotalDescontos = desconto,
                FreteGratis = freteGratis,
                VlFaltaFreteGratis = entrega ? Math.Max(0, loja.FreteGratisAcima - valor) : null,
                PrParaFreteGratis = !entrega || loja.FreteGratisAcima <= 0 ? 1 : Math.Min(1, R(valor / loja.FreteGratisAcima)),
                VlPedidoMinimo = loja.PedidoMinimo,
                PrReserva = pesados > 0 ? loja.PrReserva : 0,
                RetiraNaLoja = k.Retira,
                inEntregaExpressa = k.Expressa,
                CupomPromocao = cupom?.Codigo,
                CupomPromocaoResposta = resposta,
                LojaWhatsApp = loja.WhatsAppNumero,
                LojaTelefone = loja.TelefoneNumero,
                LojaEmail = loja.EmailPedido,
                Nome = c.Cliente.Nome,
                NomeCompleto = c.Cliente.NomeCompleto,
                Estado = endereco?.Estado,
                Cidade = endereco?.Cidade,
                Bairro = endereco?.Bairro,
                Logradouro = endereco?.Logradouro,
                Numero = endereco?.Numero,
                Complemento = endereco?.Complemento,
                CEP = endereco?.Cep
            };
            long.TryParse(Rotinas.RetiraCaracteresNaoNumericos(c.Cliente.Cpf), out long cpf);
            p.CPF = cpf;
            p.VlReserva = R(p.VlTotal + pesados * (p.PrReserva ?? 0) / 100);
            Pontuar(p);
            return p;
        }

        // Points of an order: one per Empresa.TrocaValorPorPonto reais spent, discounts off.
        public void Pontuar(EcomPedido p)
        {
            var porPonto = Math.Max(1, Empresa.TrocaValorPorPonto);
            var gasto = Math.Max(0, p.Valor - p.VlTotalDescontos);
            p.QtPontos = (int)Math.Floor(gasto / porPonto);
            p.VlFaltaProximoPonto = R((p.QtPontos + 1) * porPonto - gasto);
            p.PrParaProximoPonto = R((gasto - p.QtPontos * porPonto) / porPonto);
        }

        // Turns a made-up order into a registered one, each line at the price it was charged; points and cashback go to the
        // ledgers once it is not awaiting payment.
        public Pedido Registrar(Conta c, EcomPedido p, byte status, DateTime data)
        {
            foreach (var i in p.Itens.Where(i => i.PrecoPromocao > 0))
                i.Preco = i.PrecoPromocao.Value;
            p.DtPedido = data;
            Situacao(p, status, data);
            var pedido = new Pedido { P = p, Conta = c };
            Pedidos.Add(pedido);
            if (status != 2 && status != 99)
                Creditar(c, p, data);
            return pedido;
        }

        public static void Situacao(EcomPedido p, byte status, DateTime data)
        {
            p.CdStatus = status;
            p.Status = NomesStatus[status];
            if (status == 99)
                p.DtCancelado = data;
        }

        void Creditar(Conta c, EcomPedido p, DateTime data)
        {
            var cashback = R(Math.Max(0, p.Valor - p.VlTotalDescontos) * PrCashback / 100);
            if (p.QtPontos > 0)
                LancarPontos(c, p.QtPontos, $"Compra - pedido {p.CdPedido}", data);
            if (cashback > 0)
                LancarCashback(c, cashback, $"Cashback da compra - pedido {p.CdPedido}", data);
        }

        public int Saldo(Conta c)
        {
            return c.Pontos.Sum(x => x.Quantidade);
        }

        public decimal SaldoCashback(Conta c)
        {
            return c.Cashback.Sum(x => x.Valor ?? 0);
        }

        public void LancarPontos(Conta c, int quantidade, string historico, DateTime? data = null)
        {
            c.Pontos.Add(new Extrato
            {
                CdCliente = c.Id,
                Numero = Sequencia(),
                Quantidade = quantidade,
                Historico = historico,
                Data = data ?? DateTime.Now,
                SaldoPontosFinal = Saldo(c) + quantidade
            });
        }

        public void LancarCashback(Conta c, decimal valor, string historico, DateTime? data = null)
        {
            c.Cashback.Add(new Cashback
            {
                cdCliente = c.Cliente.CdCliente.Value,
                nrLancamento = Sequencia(),
                Data = data ?? DateTime.Now,
                Valor = valor,
                Historico = historico,
                SaldoCashBackFinal = SaldoCashback(c) + valor,
                gdCupom = Guid.NewGuid()
            });
        }

        // A card as stored: masked number, brand from the BIN table, a token for later transactions.
        public EcomPgto Tokenizar(EcomPgto cartao)
        {
            var numero = Rotinas.RetiraCaracteresNaoNumericos(cartao.Numero);
            var bin = BinDe(numero);
            if (numero.Length < 13 || bin == null || !Luhn(numero))
                throw new Erro("Número do cartão inválido.");
            if (cartao.Validade.AddMonths(1) <= DateTime.Today)
                throw new Erro("Data de validade vencida!");
            if (string.IsNullOrWhiteSpace(cartao.NomeCliente))
                throw new Erro("Nome inválido.");
            return new EcomPgto
            {
                CdFormaPagamento = 2,
                Online = true,
                NmFormaPagamento = "Cartão de crédito",
                Numero = "**** **** **** " + numero.Substring(numero.Length - 4),
                NomeCliente = cartao.NomeCliente.Trim().ToUpperInvariant(),
                Validade = new DateTime(cartao.Validade.Year, cartao.Validade.Month, 1),
                CdTefCartao = bin.CdTefCartao,
                NmTefCartao = bin.NmTefCartao,
                UrlImagem = bin.UrlImagem,
                Token = string.IsNullOrEmpty(cartao.Token) ? Guid.NewGuid().ToString("N") : cartao.Token
            };
        }

        public Bin BinDe(string numero)
        {
            return Bins.Where(b => numero.StartsWith(b.Prefixo)).OrderByDescending(b => b.Prefixo.Length).FirstOrDefault();
        }

        static bool Luhn(string numero)
        {
            int soma = 0;
            for (int i = 0; i < numero.Length; i++)
            {
                int n = numero[numero.Length - 1 - i] - '0';
                if (i % 2 == 1)
                    n = n * 2 > 9 ? n * 2 - 9 : n * 2;
                soma += n;
            }
            return soma % 10 == 0;
        }
    }
}
