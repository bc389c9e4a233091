using System.Collections.Generic;
using System.Threading.Tasks;
using Model;

namespace Api
{
    public class Brindes
    {
        public static async Task<List<BrindeGrupo>> ListaBrindesGruposGetAsync(int cdEmpresa)
        {
            Servico servico = new Servico();
            return await servico.GetAsync<BrindeGrupo>($"crm/brindes/empresa/{cdEmpresa}/GetGrupos");
        }

        public static async Task<List<BrindeEmpresa>> ListaBrindesPorGrupoGetAsync(int cdEmpresa, int cdGrupo)
        {
            Servico servico = new Servico();
            return await servico.GetAsync<BrindeEmpresa>($"crm/brindes/empresa/{cdEmpresa}/grupo/{cdGrupo}/GetBrindes");
        }

        public static async Task<List<BrindeEmpresa>> ListaBrindes_v2_GetAsync(int cdEmpresa, int pagina, int qtdePorPagina)
        {
            Servico servico = new Servico();
            return await servico.GetAsync<BrindeEmpresa>($"v2/crm/brindes/empresa/{cdEmpresa}/GetBrindes?Pagina={pagina}&quantidadePorpagina={qtdePorPagina}");
        }

        public static async Task<int> ResgataBrindesGetAsync(int codigoBrinde)
        {
            Servico servico = new Servico();
            return await servico.GetItemAsync<int>($"crm/brindes/{codigoBrinde}/GetResgatar");
        }

        public static async Task<List<BrindeCliente>> ListaBrindesClienteGetAsync(int pagina, int qtdePorPagina)
        {
            Servico servico = new Servico();
            return await servico.GetAsync<BrindeCliente>($"v2/crm/brindes/GetBrindesCliente?Pagina={pagina}&quantidadePorpagina={qtdePorPagina}");
        }

        public static async Task<int> RetornaBrindesGetAsync(int numero)
        {
            Servico servico = new Servico();
            return await servico.GetItemAsync<int>($"crm/brindes/cliente/{numero}/GetRetornar");
        }
    }
}
