using System.Collections.Generic;
using System.Threading.Tasks;
using Model;

namespace Api
{
    public class Correios
    {
        public static async Task<Correio> GetBairrosCepCorreiosAsync(string cep, int cdEmpresa)
        {
            Servico servico = new Servico();
            return await servico.GetItemAsync<Correio>($"crm/correios/empresa/{cdEmpresa}/cep/{cep}/GetBairros");
        }

        public static async Task<List<Municipio>> MunicipiosGetAsync(int cdUfIbge)
        {
            Servico servico = new Servico();
            return await servico.GetAsync<Municipio>($"crm/correios/estado/{cdUfIbge}/GetMunicipios");
        }
    }
}
