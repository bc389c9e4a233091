/*
 * Discount and cashback calls: a client's open and used discounts, paged cashback use, and sharing
 * a discount by CPF. Each builds a relative path, calls a new Servico and rethrows any failure.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Model;

namespace Api
{
    public class Descontos
    {
        public static async Task<List<DescontoEmAberto>> GetDescontoEmAberto(string cdCliente)
        {
            try
            {
                // The client code is a string and goes into the path unchanged.
                string caminho = $"crm/descontos/cliente/{cdCliente}/GetDescontoEmAberto";
                Servico servico = new Servico();
                return await servico.GetAsync<DescontoEmAberto>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task<List<DescontosUsados>> ListaDescontosUsadosGetAsync(string cdCliente)
        {
            try
            {
                string caminho = $"crm/descontos/cliente/{cdCliente}/GetDescontosUsados";
                Servico servico = new Servico();
                return await servico.GetAsync<DescontosUsados>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task<List<Model.Cashback>> ListaCashbackUtilizacaoGetAsync(int pagina, int qtdePorPagina)
        {
            try
            {
                // Paged like the v2 gift and notification lists: page 1 with 10 per page gives
                // "?Pagina=1&quantidadePorpagina=10".
                string caminho = $"v2/crm/cashback/GetUtilizacao?Pagina={pagina}&quantidadePorpagina={qtdePorPagina}";
                Servico servico = new Servico();
                return await servico.GetAsync<Model.Cashback>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task CompartilhaDescontoGetAsync(string cpf)
        {
            try
            {
                // The reply is read as a string and then discarded; the call only waits for
                // success or failure.
                string caminho = $"crm/descontos/cpf/{cpf}/GetCompartilhaDesconto";
                Servico servico = new Servico();
                await servico.GetItemAsync<string>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
