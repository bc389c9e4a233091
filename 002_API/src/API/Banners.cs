/*
 * Static wrappers that build banner API paths and fetch lists through Servico.GetAsync. Any
 * failure is rethrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Model;
using Util.Enum;

namespace Api
{
    public class Banners
    {
        public static async Task<List<EcomBanner>> ListaBannersAppGetAsync(int cdEmpresa, TipoBanner tipo)
        {
            try
            {
                // The banner type is sent as its number, so TabClube with company 1 gives
                // "v2/shop/banner/empresa/1/tipo/3/GetBannersApp".
                string caminho = $"v2/shop/banner/empresa/{cdEmpresa}/tipo/{(int)tipo}/GetBannersApp";
                Servico servico = new Servico();
                return await servico.GetAsync<EcomBanner>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task<List<EcomProduto>> ListaProdutosGetAsync(int cdEmpresa, int cdFilialEcom, int cdBanner)
        {
            try
            {
                // The path order is banner, company, branch: banner 5, company 1, branch 2 gives
                // "v2/shop/banner/5/empresa/1/filial/2/GetProdutos".
                string caminho = $"v2/shop/banner/{cdBanner}/empresa/{cdEmpresa}/filial/{cdFilialEcom}/GetProdutos";
                Servico servico = new Servico();
                return await servico.GetAsync<EcomProduto>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
