using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Model;
using Newtonsoft.Json;

namespace Api
{
    public class Cliente
    {
        public static async Task<Model.Cliente> ClienteGetAsync()
        {
            Servico servico = new Servico();
            return await servico.GetItemAsync<Model.Cliente>("crm/clientes/GetCliente");
        }

        public static async Task<Model.Cliente> ClientePorCPFGetAsync(int cdEmpresa, string cpf)
        {
            Servico servico = new Servico();
            return await servico.GetItemAsync<Model.Cliente>($"crm/clientes/empresa/{cdEmpresa}/cpf/{cpf}/GetCliente");
        }

        public static async Task<Model.Cliente> CadastrarPostAsync(Model.Cliente cliente)
        {
            Servico servico = new Servico();
            return await servico.PostAsync<Model.Cliente>("crm/clientes/PostCliente", JsonConvert.SerializeObject(cliente));
        }

        public static async Task CadastrarPutAsync(Model.Cliente cliente)
        {
            Servico servico = new Servico();
            await servico.PutAsync<string>("crm/clientes/PutCliente", JsonConvert.SerializeObject(cliente));
        }

        public static async Task FotoPutAsync(Model.Cliente cliente)
        {
            Servico servico = new Servico();
            await servico.PutAsync<string>("crm/clientes/PutFoto", JsonConvert.SerializeObject(cliente));
        }

        public static async Task<int> CompartilhaPontosGetAsync(int quantidade, string cpfDestino)
        {
            Servico servico = new Servico();
            return await servico.GetItemAsync<int>($"crm/pontos/cpf/{cpfDestino}/quantidade/{quantidade}/GetCompartilhaPontos");
        }

        public static async Task GerarSenhaGetAsync(int cdEmpresa, string emailOuCpf)
        {
            Servico servico = new Servico();
            await servico.GetItemAsync<string>($"crm/clientes/empresa/{cdEmpresa}/login/{Uri.EscapeDataString(emailOuCpf ?? "")}/GetGerarSenha");
        }

        public static async Task<List<EcomProduto>> ListaMeusCuponsGetAsync()
        {
            Servico servico = new Servico();
            return await servico.GetAsync<EcomProduto>("v2/shop/ofertacupom/GetMeusCupons");
        }

        public static async Task<List<Transacao>> ListaTransacaoGetAsync()
        {
            Servico servico = new Servico();
            return await servico.GetAsync<Transacao>("crm/transacoes/GetTransacoes");
        }

        public static async Task<Transacao> TransacaoGetAsync(Guid cdTransacao)
        {
            Servico servico = new Servico();
            return await servico.GetItemAsync<Transacao>($"crm/transacoes/{cdTransacao}/GetTransacao");
        }

        public static async Task TrocarSenhaPutAsync(string senhaAntiga, string senhaNova)
        {
            Servico servico = new Servico();
            await servico.PutAsync<string>("crm/clientes/PutTrocarSenha", JsonConvert.SerializeObject(new { SenhaAntiga = senhaAntiga, SenhaNova = senhaNova }));
        }

        public static async Task ValidaTransacaoPutAsync(Guid cdTransacao, bool confirmada)
        {
            Servico servico = new Servico();
            await servico.PutAsync<string>($"crm/transacoes/{cdTransacao}/confirmada/{confirmada.ToString().ToLower()}/PutValidaTransacao", "");
        }
    }
}
