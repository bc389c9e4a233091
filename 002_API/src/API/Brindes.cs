/*
 * Wraps the gift endpoints: listing a company's groups and gifts, paging the v2 gift list,
 * redeeming a gift, and listing or returning a client's gifts. Each call builds a relative path,
 * creates a new Servico and awaits it. Lists come from GetAsync and single values from
 * GetItemAsync. Every catch rethrows the exception, so failures reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Model;

namespace Api
{
    public class Brindes
    {
        public static async Task<List<BrindeGrupo>> ListaBrindesGruposGetAsync(int cdEmpresa)
        {
            try
            {
                string caminho = $"crm/brindes/empresa/{cdEmpresa}/GetGrupos";
                Servico servico = new Servico();
                return await servico.GetAsync<BrindeGrupo>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task<List<BrindeEmpresa>> ListaBrindesPorGrupoGetAsync(int cdEmpresa, int cdGrupo)
        {
            try
            {
                string caminho = $"crm/brindes/empresa/{cdEmpresa}/grupo/{cdGrupo}/GetBrindes";
                Servico servico = new Servico();
                return await servico.GetAsync<BrindeEmpresa>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task<List<BrindeEmpresa>> ListaBrindes_v2_GetAsync(int cdEmpresa, int pagina, int qtdePorPagina)
        {
            try
            {
                // Paging goes in the query string: page 2 with 20 per page gives
                // "?Pagina=2&quantidadePorpagina=20".
                string caminho = $"v2/crm/brindes/empresa/{cdEmpresa}/GetBrindes?Pagina={pagina}&quantidadePorpagina={qtdePorPagina}";
                Servico servico = new Servico();
                return await servico.GetAsync<BrindeEmpresa>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task<int> ResgataBrindesGetAsync(int codigoBrinde)
        {
            try
            {
                // Redeems by the gift's code, and the reply is read as an int.
                string caminho = $"crm/brindes/{codigoBrinde}/GetResgatar";
                Servico servico = new Servico();
                return await servico.GetItemAsync<int>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task<List<BrindeCliente>> ListaBrindesClienteGetAsync(int pagina, int qtdePorPagina)
        {
            try
            {
                // Takes no client or company argument; the path holds only the paging values.
                string caminho = $"v2/crm/brindes/GetBrindesCliente?Pagina={pagina}&quantidadePorpagina={qtdePorPagina}";
                Servico servico = new Servico();
                return await servico.GetAsync<BrindeCliente>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task<int> RetornaBrindesGetAsync(int numero)
        {
            try
            {
                // Returning a gift uses the client's gift number, not the gift code that
                // ResgataBrindesGetAsync takes.
                string caminho = $"crm/brindes/cliente/{numero}/GetRetornar";
                Servico servico = new Servico();
                return await servico.GetItemAsync<int>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
