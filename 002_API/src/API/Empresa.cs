/*
 * Fetches one company's info by id through Servico.GetItemAsync; Model.Empresa is written in full
 * because this class shares the name Empresa.
 */
using System;
using System.Threading.Tasks;
using Model;

namespace Api
{
    public class Empresa
    {
        public static async Task<Model.Empresa> EmpresaGetAsync(int cdEmpresa)
        {
            try
            {
                string caminho = $"/empresas/GetInfoEmpresa/{cdEmpresa}";
                Servico servico = new Servico();
                return await servico.GetItemAsync<Model.Empresa>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
