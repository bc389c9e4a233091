/*
 * Fetches the Filial list for a company code through Servico.GetAsync. The path starts with a
 * slash and is appended directly to the shared base address; exceptions propagate unchanged.
 */
using Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Api
{
    public class Lojas
    {
        public static async Task<List<Filial>> ListaFiliaisGetAsync(int cdEmpresa)
        {
            try
            {
                string caminho = $"/filiais/empresa/{cdEmpresa}/GetFiliais";

                Servico servico = new Servico();
                return await servico.GetAsync<Filial>(caminho);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
