/*
 * Address lookups: the neighbourhoods for a company's CEP, and the municipalities of a state by
 * IBGE code. Both go through Servico and rethrow any failure.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Model;

namespace Api
{
    public class Correios
    {
        public static async Task<Correio> GetBairrosCepCorreiosAsync(string cep, int cdEmpresa)
        {
            try
            {
                // The CEP goes into the path as passed, mask included.
                string caminho = $"crm/correios/empresa/{cdEmpresa}/cep/{cep}/GetBairros";
                Servico servico = new Servico();
                return await servico.GetItemAsync<Correio>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task<List<Municipio>> MunicipiosGetAsync(int cdUfIbge)
        {
            try
            {
                // cdUfIbge matches the values from Rotinas.ListaEstados, for example 35 for SP.
                string caminho = $"crm/correios/estado/{cdUfIbge}/GetMunicipios";
                Servico servico = new Servico();
                return await servico.GetAsync<Municipio>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
