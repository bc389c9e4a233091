/*
 * Lists a branch's EcomEncarte items with one GET through Servico; the route carries both the
 * branch id, under cdFilialEcom, and the company id.
 */
using Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Api
{
    public class Encartes
    {
        public static async Task<List<EcomEncarte>> ListaEncartesFiliaisGetAsync(int cdEmpresa, int cdFilialEcom)
        {
            try
            {
                string caminho = $"v2/shop/encarte/cdFilialEcom/{cdFilialEcom}/empresa/{cdEmpresa}/GetEncartesPorFilial";
                Servico servico = new Servico();
                return await servico.GetAsync<EcomEncarte>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
