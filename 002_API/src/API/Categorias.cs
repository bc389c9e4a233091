/*
 * Fetches a company's categories and the products of one subcategory through Servico, rethrowing
 * any failure.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Model;

namespace Api
{
    public class Categorias
    {
        public static async Task<List<Categoria>> ListaCategoriasGetAsync(int cdEmpresa)
        {
            try
            {
                string caminho = $"v2/shop/categoria/empresa/{cdEmpresa}/GetCategorias";
                Servico servico = new Servico();
                return await servico.GetAsync<Categoria>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The declared type is IList, but the value returned is the List from GetAsync.
        /// </summary>
        public static async Task<IList<EcomProduto>> ListaProdutoSubCategoriasGetAsync(int cdEmpresa, int cdFilialEcom, int cdSubCategoria)
        {
            try
            {
                // Example: company 1, branch 3, subcategory 40 gives
                // "v2/shop/categoria/empresa/1/filial/3/subcategoria/40/GetProdutos".
                string caminho = $"v2/shop/categoria/empresa/{cdEmpresa}/filial/{cdFilialEcom}/subcategoria/{cdSubCategoria}/GetProdutos";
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
