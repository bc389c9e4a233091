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
            Servico servico = new Servico();
            return await servico.GetAsync<EcomBanner>($"v2/shop/banner/empresa/{cdEmpresa}/tipo/{(int)tipo}/GetBannersApp");
        }

        public static async Task<List<EcomProduto>> ListaProdutosGetAsync(int cdEmpresa, int cdFilialEcom, int cdBanner)
        {
            Servico servico = new Servico();
            return await servico.GetAsync<EcomProduto>($"v2/shop/banner/{cdBanner}/empresa/{cdEmpresa}/filial/{cdFilialEcom}/GetProdutos");
        }
    }
}
