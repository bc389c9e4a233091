/*
 * Static calls for customer addresses, for looking up a branch by CEP and for the address attached
 * to the cart. Each method builds a route, serializes the address to JSON when one is sent,
 * creates a new Servico and awaits a single request, so the class keeps no state between calls.
 * The ComIp variants put the client IP into the route and substitute a fixed placeholder when none
 * is given. Methods return Model.Endereco or EcomCEP values, or nothing for deletes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Model;
using Util;
using System.Net.Http;
using Newtonsoft.Json;

namespace Api
{
    /// <summary>
    /// Model.Endereco is written in full throughout because this class is also named Endereco.
    /// </summary>
    public class Endereco
    {
        public static async Task<Model.Endereco> EnderecoPostAsync(Model.Endereco endereco)
        {
            try
            {
                // Null properties are left out of the POST body, and the reply is read as a
                // Model.Endereco.
                var json = JsonConvert.SerializeObject(endereco,
                    new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                string caminho = $"crm/Enderecos/PostEndereco";
                Servico servico = new Servico();
                return await servico.PostAsync<Model.Endereco>(caminho, json);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task<Model.Endereco> EnderecoComIpPostAsync(Model.Endereco endereco, string IpCliente)
        {
            try
            {
                // A null or empty IP is replaced by the placeholder NAO IDENTIFICADO, so the route
                // never has an empty segment; any other IP is used exactly as given.
                if (String.IsNullOrEmpty(IpCliente))
                {
                    IpCliente = "NAO IDENTIFICADO";
                }
                var json = JsonConvert.SerializeObject(endereco,
                    new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                string caminho = $"crm/Enderecos/ipcliente/"+ IpCliente+"/PostEnderecoComIp";
                Servico servico = new Servico();
                return await servico.PostAsync<Model.Endereco>(caminho, json);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task<Model.Endereco> CadastrarPutAsync(Model.Endereco endereco)
        {
            try
            {
                // Default serialization writes null properties as null, unlike the POST methods,
                // and the address is sent with PUT to the v2 route.
                var json = JsonConvert.SerializeObject(endereco);
                string caminho = $"v2/crm/enderecos/PutEndereco";
                Servico servico = new Servico();
                return await servico.PutAsync<Model.Endereco>(caminho, json);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reads addresses from the shop order route as EcomCEP elements rather than
        /// Model.Endereco.
        /// </summary>
        public static async Task<List<EcomCEP>> EnderecosGetAsync()
        {
            try
            {
                string caminho = $"v2/shop/pedido/GetEnderecos";
                Servico servico = new Servico();
                return await servico.GetAsync<EcomCEP>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task<EcomCEP> EnderecoCEPsGetAsync(int cdEmpresa, string cep)
        {
            try
            {
                // The CEP string is placed in the GetFilial route as given, with no escaping, and
                // the reply is a single EcomCEP.
                string caminho = $"shop/filial/empresa/{cdEmpresa}/cep/{cep}/GetFilial";
                Servico servico = new Servico();
                return await servico.GetItemAsync<EcomCEP>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Unversioned CRM list typed as EcomCEP; EnderecosCliente_v2_GetAsync reads the same data
        /// as Model.Endereco from the v2 route.
        /// </summary>
        public static async Task<List<EcomCEP>> EnderecosClienteGetAsync()
        {
            try
            {
                string caminho = $"crm/Enderecos/GetEnderecos";
                Servico servico = new Servico();
                return await servico.GetAsync<EcomCEP>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task<List<Model.Endereco>> EnderecosCliente_v2_GetAsync()
        {
           
                try
                {
                    string caminho = $"v2/crm/enderecos/GetEnderecos";
                    Servico servico = new Servico();
                    return await servico.GetAsync<Model.Endereco>(caminho);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            
        }

        /// <summary>
        /// Only CdEndereco is used from the address, and it is read before any request is made, so
        /// a null endereco fails here. The non-generic DeleteAsync is used, so no result comes
        /// back.
        /// </summary>
        public static async Task ExcluirEnderecoDeleteAsync(Model.Endereco endereco)
        {
            try
            {
                string caminho = $"v2/crm/enderecos/DeleteEndereco/{endereco.CdEndereco}";
                Servico servico = new Servico();
                await servico.DeleteAsync(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static async Task ExcluirEnderecoComIpDeleteAsync(Model.Endereco endereco, string IpCliente)
        {
            try
            {
                // Same placeholder rule for a missing IP as in EnderecoComIpPostAsync.
                if (String.IsNullOrEmpty(IpCliente))
                {
                    IpCliente = "NAO IDENTIFICADO";
                }
                string caminho = $"v2/crm/enderecos/ipcliente/{IpCliente}/DeleteEnderecoComIp/{endereco.CdEndereco}";
                Servico servico = new Servico();
                await servico.DeleteAsync(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Has no try/catch block and is keyed only by the company id.
        /// </summary>
        public static async Task<List<EcomCEP>> EnderecosVisitanteGetAsync(int cdEmpresa)
        {
            string caminho = $"shop/pedido/empresa/{cdEmpresa}/GetEnderecosVisitante";
            Servico servico = new Servico();
            return await servico.GetAsync<EcomCEP>(caminho);
        }

        /// <summary>
        /// Reads the address attached to the cart as a single EcomCEP; no id is passed.
        /// </summary>
        public static async Task<EcomCEP> EnderecoCestaGetAsync()
        {
            try
            {
                string caminho = $"shop/cesta/GetEndereco";
                Servico servico = new Servico();
                return await servico.GetItemAsync<EcomCEP>(caminho);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
