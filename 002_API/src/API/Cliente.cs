/*
 * Client account calls: reading the current client or one found by CPF, creating and updating the
 * record or photo, sharing points, resetting and changing the password, and listing coupons and
 * transactions. Each method builds a relative path, serialises any body to JSON with Newtonsoft
 * and calls a new Servico. Methods with no result still await the call, so a failure reaches the
 * caller through the rethrowing catch.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Model;
using Newtonsoft.Json;

namespace Api
{
    public class Cliente
    {
        /// <summary>
        /// Takes no client key. ClientePorCPFGetAsync, by contrast, puts the company and CPF in the
        /// path.
        /// </summary>
        public static async Task<Model.Cliente> ClienteGetAsync()
        {
            try
            {
                string caminho = $"crm/clientes/GetCliente";
                Servico servico = new Servico();
                return await servico.GetItemAsync<Model.Cliente>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task<Model.Cliente> ClientePorCPFGetAsync(int cdEmpresa, string cpf)
        {
            try
            {
                // The CPF goes into the path as passed, so "123.456.789-01" would be sent with its
                // dots and dash.
                string caminho = $"crm/clientes/empresa/{cdEmpresa}/cpf/{cpf}/GetCliente";
                Servico servico = new Servico();
                return await servico.GetItemAsync<Model.Cliente>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task<Model.Cliente> CadastrarPostAsync(Model.Cliente cliente)
        {
            try
            {
                string caminho = $"crm/clientes/PostCliente";
                Servico servico = new Servico();
                // The whole Cliente is serialised as the body, and the reply is read back as a
                // Cliente.
                return await servico.PostAsync<Model.Cliente>(caminho, JsonConvert.SerializeObject(cliente));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task CadastrarPutAsync(Model.Cliente cliente)
        {
            try
            {
                string caminho = $"crm/clientes/PutCliente";
                Servico servico = new Servico();
                // The string result of PutAsync is discarded; only success or an exception
                // matters.
                await servico.PutAsync<string>(caminho, JsonConvert.SerializeObject(cliente));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task FotoPutAsync(Model.Cliente cliente)
        {
            try
            {
                string caminho = $"crm/clientes/PutFoto";
                Servico servico = new Servico();
                // Sends the whole serialised Cliente, not only the photo.
                await servico.PutAsync<string>(caminho, JsonConvert.SerializeObject(cliente));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task<int> CompartilhaPontosGetAsync(int quantidade, string cpfDestino)
        {
            try
            {
                // The quantity and target CPF go into the path of a GET, and the reply is read as
                // an int.
                string caminho = $"crm/pontos/cpf/{cpfDestino}/quantidade/{quantidade}/GetCompartilhaPontos";
                Servico servico = new Servico();
                return await servico.GetItemAsync<int>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task GerarSenhaGetAsync(int cdEmpresa, string emailOuCpf)
        {
            try
            {
                // emailOuCpf goes into the path as typed. String interpolation does not escape it,
                // so an e-mail's @ is sent unchanged.
                string caminho = $"crm/clientes/empresa/{cdEmpresa}/login/{emailOuCpf}/GetGerarSenha";
                Servico servico = new Servico();
                await servico.GetItemAsync<string>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task<List<EcomProduto>> ListaMeusCuponsGetAsync()
        {
            try
            {
                string caminho = $"v2/shop/ofertacupom/GetMeusCupons";
                Servico servico = new Servico();
                return await servico.GetAsync<EcomProduto>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task<List<Transacao>> ListaTransacaoGetAsync()
        {
            try
            {
                string caminho = $"crm/transacoes/GetTransacoes";
                Servico servico = new Servico();
                return await servico.GetAsync<Transacao>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task<Transacao> TransacaoGetAsync(Guid cdTransacao)
        {
            try
            {
                // A Guid formats in its default 36-character dashed form inside the path.
                string caminho = $"crm/transacoes/{cdTransacao}/GetTransacao";
                Servico servico = new Servico();
                return await servico.GetItemAsync<Transacao>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task TrocarSenhaPutAsync(string senhaAntiga, string senhaNova)
        {
            try
            {
                string caminho = $"crm/clientes/PutTrocarSenha";
                Servico servico = new Servico();
                // Both passwords go in a JSON body as SenhaAntiga and SenhaNova, exactly as
                // passed. Unlike Logar, no hashing is applied here.
                await servico.PutAsync<string>(caminho, JsonConvert.SerializeObject(new { SenhaAntiga = senhaAntiga, SenhaNova = senhaNova }));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task ValidaTransacaoPutAsync(Guid cdTransacao, bool confirmada)
        {
            try
            {
                // bool.ToString gives "True" or "False", and ToLower turns that into
                // "confirmada/true" or "confirmada/false".
                string caminho = $"crm/transacoes/{cdTransacao}/confirmada/{confirmada.ToString().ToLower()}/PutValidaTransacao";
                Servico servico = new Servico();
                // The PUT body is empty; all the data is in the path.
                await servico.PutAsync<string>(caminho, "");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
