// Stands in for the app's real backend: the loyalty club (points, gifts, discounts, cashback, store transactions),
// notifications, stores and the HTML pages of the footer menu.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Model;
using static EcomServer.Servidor;

namespace EcomServer
{
    public static class RotasClube
    {
        public static void Mapear(WebApplication app, Dados d)
        {
            // E48, M06: points.
            app.MapGet("/v2/crm/pontos/GetExtrato", (HttpContext h) =>
                Json(Dados.Pagina(d.Cliente(h).Pontos.OrderByDescending(x => x.Data).ThenByDescending(x => x.Numero), h, 30)));

            app.MapGet("/crm/pontos/cpf/{cpf}/quantidade/{pontos}/GetCompartilhaPontos", (string cpf, int pontos, HttpContext h) =>
            {
                var c = d.Cliente(h);
                var destino = d.PorCpf(cpf) ?? throw new Erro("Cliente não encontrado.");
                if (destino == c)
                    throw new Erro("O destinatário não pode ser você!");
                if (pontos <= 0)
                    throw new Erro("Informe um valor maior que zero.");
                if (d.Saldo(c) < pontos)
                    throw new Erro("Saldo insuficiente!");
                d.LancarPontos(c, -pontos, $"Pontos enviados para {destino.Cliente.NomeCompleto ?? destino.Cliente.Nome}");
                d.LancarPontos(destino, pontos, $"Pontos recebidos de {c.Cliente.NomeCompleto ?? c.Cliente.Nome}");
                return Json(d.Saldo(c));
            });

            // M17–M22: gifts.
            app.MapGet("/crm/brindes/empresa/{cdEmpresa}/GetGrupos", (HttpContext h) =>
            {
                d.Cliente(h);
                return Json(d.Grupos);
            });

            app.MapGet("/crm/brindes/empresa/{cdEmpresa}/grupo/{cdGrupo}/GetBrindes", (int cdGrupo, HttpContext h) =>
            {
                d.Cliente(h);
                return Json(d.Brindes.Where(b => b.CdBrindeGrupo == cdGrupo).OrderBy(b => b.QtPontos));
            });

            app.MapGet("/v2/crm/brindes/empresa/{cdEmpresa}/GetBrindes", (HttpContext h) =>
            {
                d.Cliente(h);
                return Json(Dados.Pagina(d.Brindes.OrderBy(b => b.QtPontos), h, 10));
            });

            app.MapGet("/crm/brindes/{codigo}/GetResgatar", (int codigo, HttpContext h) =>
            {
                var c = d.Cliente(h);
                var brinde = d.Brindes.FirstOrDefault(b => b.Codigo == codigo) ?? throw new Erro("Brinde não encontrado.");
                if (d.Saldo(c) < brinde.QtPontos)
                    throw new Erro($"Saldo de pontos insuficiente: o brinde custa {brinde.QtPontos} pontos e você tem {d.Saldo(c)}.");
                d.LancarPontos(c, -brinde.QtPontos, $"Troca por brinde: {brinde.Descricao}");
                c.Brindes.Add(new BrindeCliente
                {
                    Numero = d.Sequencia(),
                    Pontos = brinde.QtPontos,
                    Descricao = brinde.Descricao,
                    UrlFoto = brinde.UrlFoto,
                    DataResgate = DateTime.Now
                });
                return Json(d.Saldo(c));
            });

            app.MapGet("/v2/crm/brindes/GetBrindesCliente", (HttpContext h) =>
                Json(Dados.Pagina(d.Cliente(h).Brindes.OrderByDescending(b => b.DataResgate).ThenByDescending(b => b.Numero), h, 10)));

            app.MapGet("/crm/brindes/cliente/{numero}/GetRetornar", (int numero, HttpContext h) =>
            {
                var c = d.Cliente(h);
                var brinde = c.Brindes.FirstOrDefault(b => b.Numero == numero) ?? throw new Erro("Brinde não encontrado.");
                if (brinde.CdStatus == 1)
                    throw new Erro("O brinde selecionado já foi retirado.");
                if (brinde.CdStatus == 2)
                    throw new Erro("O brinde selecionado já foi cancelado.");
                brinde.DataRetorno = DateTime.Now;
                d.LancarPontos(c, brinde.Pontos ?? 0, $"Cancelamento da troca: {brinde.Descricao}");
                return Json(d.Saldo(c));
            });

            // M25–M28: discounts and cashback.
            app.MapGet("/crm/descontos/cliente/{cdCliente}/GetDescontoEmAberto", (string cdCliente, HttpContext h) =>
            {
                var c = Proprio(d, h, cdCliente);
                return Json(c.Descontos.Where(x => x.Vencimento == null || x.Vencimento >= DateTime.Today).Select(x =>
                {
                    x.descontosUsados = c.DescontosUsados.Where(u => u.NrDesconto == x.Numero).ToList();
                    return x;
                }));
            });

            app.MapGet("/crm/descontos/cliente/{cdCliente}/GetDescontosUsados", (string cdCliente, HttpContext h) =>
                Json(Proprio(d, h, cdCliente).DescontosUsados.OrderByDescending(u => u.DataUtilizacao)));

            app.MapGet("/v2/crm/cashback/GetUtilizacao", (HttpContext h) =>
                Json(Dados.Pagina(d.Cliente(h).Cashback.OrderByDescending(x => x.Data).ThenByDescending(x => x.nrLancamento), h, 10)));

            app.MapGet("/crm/descontos/cpf/{cpf}/GetCompartilhaDesconto", (string cpf, HttpContext h) =>
            {
                var c = d.Cliente(h);
                var cliente = c.Cliente;
                if (!cliente.LiberaDescontos || (cliente.LiberaPrDesconto ?? 0) <= 0 || (cliente.LiberaValidadeDias ?? 0) <= 0)
                    throw new Erro("Sua conta não pode dar descontos.");
                var destino = d.PorCpf(cpf) ?? throw new Erro("Cliente não encontrado.");
                if (destino == c)
                    throw new Erro("Você não pode dar desconto para si mesmo!");
                destino.Descontos.Add(new DescontoEmAberto
                {
                    CdCliente = destino.Id,
                    Numero = d.Sequencia(),
                    Percentual = cliente.LiberaPrDesconto,
                    Historico = $"Desconto dado por {cliente.NomeCompleto ?? cliente.Nome}",
                    DataInicio = DateTime.Today,
                    Vencimento = DateTime.Today.AddDays(cliente.LiberaValidadeDias.Value)
                });
                return Json("Desconto enviado com sucesso.");
            });

            // M10–M12: store transactions the customer confirms or rejects.
            app.MapGet("/crm/transacoes/GetTransacoes", (HttpContext h) =>
                Json(d.Cliente(h).Transacoes.OrderByDescending(t => t.dtCriacao)));

            app.MapGet("/crm/transacoes/{cdTransacao}/GetTransacao", (Guid cdTransacao, HttpContext h) =>
                Json(Transacao(d, h, cdTransacao)));

            app.MapPut("/crm/transacoes/{cdTransacao}/confirmada/{confirmada}/PutValidaTransacao", (Guid cdTransacao, bool confirmada, HttpContext h) =>
            {
                var t = Transacao(d, h, cdTransacao);
                if (t.dtConfirmacao != null || t.dtRejeicao != null)
                    throw new Erro(t.dtConfirmacao != null ? "Esta transação já foi confirmada." : "Esta transação já foi rejeitada.");
                if (confirmada)
                    t.dtConfirmacao = DateTime.Now;
                else
                    t.dtRejeicao = DateTime.Now;
                return Json("");
            });

            // M29–M30: notifications.
            app.MapGet("/v2/crm/notificacoes/GetNotificacoes", (HttpContext h) =>
                Json(Dados.Pagina(d.Cliente(h).Notificacoes.OrderByDescending(n => n.Data).ThenByDescending(n => n.IdNotificacao), h, 20)));

            app.MapDelete("/v2/crm/notificacoes/{idNotificacao}/DeleteNotificacao", (int idNotificacao, HttpContext h) =>
            {
                if (d.Cliente(h).Notificacoes.RemoveAll(n => n.IdNotificacao == idNotificacao) == 0)
                    throw new Erro("Notificação não encontrada.");
                return Json("");
            });

            // E49, E50: stores and footer pages.
            app.MapGet("/filiais/empresa/{cdEmpresa}/GetFiliais", (HttpContext h) =>
            {
                d.Sessao(h, out _);
                return Json(d.Lojas.Where(l => l.Bloqueada != true).Select(l => Copia<Filial>(l)));
            });

            app.MapGet("/shop/menuRodape/empresa/{cdEmpresa}/opcao/{cdOpcao}/GetMenusRodapeOpcaoHtml", (int cdOpcao) =>
                Json(d.Paginas.TryGetValue(cdOpcao, out string html) ? html : throw new Erro("Página não encontrada.")));
        }

        static Conta Proprio(Dados d, HttpContext h, string cdCliente)
        {
            var c = d.Cliente(h);
            if (!string.Equals(c.Id, cdCliente, StringComparison.OrdinalIgnoreCase))
                throw new Erro("Cliente inválido.");
            return c;
        }

        static Transacao Transacao(Dados d, HttpContext h, Guid cdTransacao)
        {
            return d.Cliente(h).Transacoes.FirstOrDefault(t => t.cdTransacao == cdTransacao) ?? throw new Erro("Transação não encontrada.");
        }
    }
}
