using System.Collections.Generic;
using System.Threading.Tasks;
using Model;

namespace Api
{
    public class Categorias
    {
        public static async Task<List<Categoria>> ListaCategoriasGetAsync(int cdEmpresa)
        {
            Servico servico = new Servico();
            return await servico.GetAsync<Categoria>($"v2/shop/categoria/empresa/{cdEmpresa}/GetCategorias");
        }

        public static async Task<IList<EcomProduto>> ListaProdutoSubCategoriasGetAsync(int cdEmpresa, int cdFilialEcom, int cdSubCategoria)
        {
            Servico servico = new Servico();
            return await servico.GetAsync<EcomProduto>($"v2/shop/categoria/empresa/{cdEmpresa}/filial/{cdFilialEcom}/subcategoria/{cdSubCategoria}/GetProdutos");
        }
    }
}
