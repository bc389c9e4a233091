/*
 * Pages through the notifications and deletes one through Servico, rethrowing any failure.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Api
{
    public class Notificacao
    {
        public static async Task<List<Model.Notificacao>> ListaNotificacaoGetAsync(int pagina, int qtdePorPagina)
        {
            try
            {
                // pagina and qtdePorPagina go into the query string.
                string caminho = $"v2/crm/notificacoes/GetNotificacoes?Pagina={pagina}&quantidadePorpagina={qtdePorPagina}";
                Servico servico = new Servico();
                return await servico.GetAsync<Model.Notificacao>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task ExcluirNotificacaoDeleteAsync(Model.Notificacao notificacao)
        {
            try
            {
                // Only IdNotificacao is used. A null notificacao throws NullReferenceException
                // before any request is sent.
                string caminho = $"v2/crm/notificacoes/{notificacao.IdNotificacao}/DeleteNotificacao";
                Servico servico = new Servico();
                await servico.DeleteAsync(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
