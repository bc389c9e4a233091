using System.Collections.Generic;
using System.Threading.Tasks;

namespace Api
{
    public class Notificacao
    {
        public static async Task<List<Model.Notificacao>> ListaNotificacaoGetAsync(int pagina, int qtdePorPagina)
        {
            Servico servico = new Servico();
            return await servico.GetAsync<Model.Notificacao>($"v2/crm/notificacoes/GetNotificacoes?Pagina={pagina}&quantidadePorpagina={qtdePorPagina}");
        }

        public static async Task ExcluirNotificacaoDeleteAsync(Model.Notificacao notificacao)
        {
            Servico servico = new Servico();
            await servico.DeleteAsync($"v2/crm/notificacoes/{notificacao.IdNotificacao}/DeleteNotificacao");
        }
    }
}
