/*
 * Fetches Model.Extrato lists through Servico.GetAsync, which adds the shared base address and
 * reads the JSON array body into a list. The overload without parameters calls the unversioned
 * path. The paged overload calls the v2 path with the page number and page size in the query
 * string. Exceptions propagate unchanged.
 */
using System;
using Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Api
{
    public class Extrato
    {
        public static async Task<List<Model.Extrato>> ListaExtratoGetAsync()
        {
            try
            {
                string caminho = $"crm/pontos/GetExtrato";

                Servico servico = new Servico();
                return await servico.GetAsync<Model.Extrato>(caminho);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static async Task<List<Model.Extrato>> ListaExtratoGetAsync(int pagina, int qtdePorPagina)
        {
            try
            {
                string caminho = $"v2/crm/pontos/GetExtrato?Pagina={pagina}&quantidadePorpagina={qtdePorPagina}";

                Servico servico = new Servico();
                return await servico.GetAsync<Model.Extrato>(caminho);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
