using System.Collections.Generic;
using System.Threading.Tasks;
using Model;

namespace Api
{
    public class Descontos
    {
        public static async Task<List<DescontoEmAberto>> GetDescontoEmAberto(string cdCliente)
        {
            Servico servico = new Servico();
            return await servico.GetAsync<DescontoEmAberto>($"crm/descontos/cliente/{cdCliente}/GetDescontoEmAberto");
        }

        public static async Task<List<DescontosUsados>> ListaDescontosUsadosGetAsync(string cdCliente)
        {
            Servico servico = new Servico();
            return await servico.GetAsync<DescontosUsados>($"crm/descontos/cliente/{cdCliente}/GetDescontosUsados");
        }

        public static async Task<List<Model.Cashback>> ListaCashbackUtilizacaoGetAsync(int pagina, int qtdePorPagina)
        {
            Servico servico = new Servico();
            return await servico.GetAsync<Model.Cashback>($"v2/crm/cashback/GetUtilizacao?Pagina={pagina}&quantidadePorpagina={qtdePorPagina}");
        }

        public static async Task CompartilhaDescontoGetAsync(string cpf)
        {
            Servico servico = new Servico();
            await servico.GetItemAsync<string>($"crm/descontos/cpf/{cpf}/GetCompartilhaDesconto");
        }
    }
}
