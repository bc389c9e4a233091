// Stands in for the app's real backend: log-in, company, customer account, addresses, CEP directory, device tokens.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Model;
using Newtonsoft.Json.Linq;
using Util;
using static EcomServer.Servidor;

namespace EcomServer
{
    public static class RotasConta
    {
        public static void Mapear(WebApplication app, Dados d)
        {
            // E01: customer by e-mail or CPF + SHA1 password; the guest by the app's guest credentials.
            app.MapPost("/crm/login", async (HttpContext h) =>
            {
                var u = await Corpo<Usuario>(h) ?? new Usuario();
                if (string.IsNullOrEmpty(u.Email) && string.IsNullOrEmpty(u.Cpf) && u.Nome == d.ConvidadoNome && u.Senha == d.ConvidadoSenha)
                    return Json(new Usuario { Token = d.NovoToken(null), Nome = u.Nome, CdEmpresa = d.Empresa.Codigo });
                if (u.CdEmpresa != d.Empresa.Codigo)
                    throw new Erro("Empresa não encontrada.");
                var conta = d.Logar(u.Email, u.Cpf, u.Senha);
                var c = conta.Cliente;
                return Json(new Usuario
                {
                    Token = d.NovoToken(conta),
                    CdCliente = c.CdCliente,
                    CdEmpresa = c.CdEmpresa,
                    Nome = c.Nome,
                    Email = c.Email,
                    Cpf = c.Cpf,
                    inCNPJ = c.inCNPJ,
                    LiberaDescontos = c.LiberaDescontos,
                    LiberaPrDesconto = c.LiberaPrDesconto,
                    LiberaValidadeDias = c.LiberaValidadeDias
                });
            });

            app.MapGet("/empresas/GetInfoEmpresa/{cdEmpresa}", (int cdEmpresa) =>
                cdEmpresa == d.Empresa.Codigo ? Json(d.Empresa) : throw new Erro("Empresa não encontrada."));

            app.MapGet("/crm/clientes/SaldoPontos", (HttpContext h) => Json(d.Saldo(d.Cliente(h))));

            app.MapDelete("/crm/clientes/DeleteCliente", async (HttpContext h) =>
            {
                var c = d.Cliente(h);
                var u = await Corpo<Usuario>(h) ?? new Usuario();
                if (!string.Equals(u.Senha, c.Senha, StringComparison.OrdinalIgnoreCase))
                    throw new Erro("Senha inválida!");
                c.Excluida = true;
                c.Cesta = null;
                c.Enderecos.Clear();
                c.Favoritos.Clear();
                c.Cartoes.Clear();
                c.Brindes.Clear();
                c.Cashback.Clear();
                c.Pontos.Clear();
                foreach (var token in d.Tokens.Where(t => t.Value == c).Select(t => t.Key).ToList())
                    d.Tokens.Remove(token);
                return Json("");
            });

            // M01–M08: the customer's record.
            app.MapGet("/crm/clientes/GetCliente", (HttpContext h) =>
            {
                var c = d.Cliente(h);
                var cliente = Copia(c.Cliente);
                cliente.SaldoPontos = d.Saldo(c);
                cliente.SaldoCashBack = d.SaldoCashback(c);
                cliente.Restricoes ??= new List<RestricaoCliente>();
                return Json(cliente);
            });

            app.MapGet("/crm/clientes/empresa/{cdEmpresa}/cpf/{cpf}/GetCliente", (string cpf, HttpContext h) =>
            {
                d.Cliente(h);
                var c = d.PorCpf(cpf) ?? throw new Erro("Cliente não encontrado.");
                return Json(new Cliente { CdCliente = c.Cliente.CdCliente, Nome = c.Cliente.Nome, NomeCompleto = c.Cliente.NomeCompleto, Cpf = c.Cliente.Cpf });
            });

            app.MapPost("/crm/clientes/PostCliente", async (HttpContext h) =>
            {
                var novo = await Corpo<Cliente>(h) ?? throw new Erro("Informe os dados do cadastro.");
                var documento = Rotinas.RetiraCaracteresNaoNumericos(novo.Cpf);
                if (!(documento.Length > 11 ? Rotinas.CnpjValido(documento) : Rotinas.CpfValido(documento)))
                    throw new Erro(documento.Length > 11 ? "Informe um CNPJ válido!" : "Informe um CPF válido!");
                if ((novo.Senha ?? "").Length < 4 || novo.Senha.Length > 8)
                    throw new Erro("A senha deve ter entre 4 e 8 números!");
                if (!Rotinas.EmailValido(novo.Email))
                    throw new Erro("Informe um e-mail válido");
                if (d.PorCpf(documento) != null)
                    throw new Erro(documento.Length > 11 ? "CNPJ já cadastrado" : "CPF já cadastrado");
                if (d.PorEmail(novo.Email) != null)
                    throw new Erro("E-mail já cadastrado");

                novo.CdCliente = Guid.NewGuid();
                novo.CdEmpresa = d.Empresa.Codigo;
                novo.Cpf = documento;
                novo.inCNPJ = documento.Length == 14;
                novo.CadastradoApp = true;
                var cliente = Copia(novo);
                cliente.Senha = null;
                cliente.Token = null;
                d.Contas.Add(new Conta { Cliente = cliente, Senha = Rotinas.SHA1(novo.Senha) });
                return Json(novo);
            });

            app.MapPut("/crm/clientes/PutCliente", async (HttpContext h) =>
            {
                var c = d.Cliente(h);
                var novo = await Corpo<Cliente>(h) ?? throw new Erro("Informe os dados do cadastro.");
                if (!string.IsNullOrWhiteSpace(novo.Email) && !string.Equals(novo.Email, c.Cliente.Email, StringComparison.OrdinalIgnoreCase))
                {
                    if (!Rotinas.EmailValido(novo.Email))
                        throw new Erro("Informe um e-mail válido");
                    if (d.PorEmail(novo.Email) != null)
                        throw new Erro("E-mail já cadastrado");
                    c.Cliente.Email = novo.Email.Trim();
                }
                foreach (var nome in new[] { "Nome", "NomeCompleto", "Celular", "Nascimento", "Sexo", "ReceberPropaganda", "Cep", "Estado",
                    "Cidade", "CdMunicipio", "Bairro", "Logradouro", "Numero", "Complemento", "Instagram", "FaceBook", "CdProfissao",
                    "Profissao", "RegistroProfissional", "Restricoes" })
                {
                    var p = typeof(Cliente).GetProperty(nome);
                    p.SetValue(c.Cliente, p.GetValue(novo));
                }
                return Json("");
            });

            app.MapPut("/crm/clientes/PutFoto", async (HttpContext h) =>
            {
                var c = d.Cliente(h);
                var foto = (await Corpo<JObject>(h))?["Foto"];
                c.Cliente.Foto = new ClienteFoto
                {
                    CdCliente = c.Cliente.CdCliente.Value,
                    Foto = foto?.Type == JTokenType.Object ? (string)foto["Foto"] : (string)foto
                };
                return Json("");
            });

            app.MapGet("/crm/clientes/empresa/{cdEmpresa}/login/{login}/GetGerarSenha", (string login) =>
            {
                var c = d.PorLogin(login);
                if (c == null)
                    throw new Erro("E-mail ou CPF não cadastrado.");
                var senha = Random.Shared.Next(100000, 1000000).ToString();
                c.Senha = Rotinas.SHA1(senha);
                Console.WriteLine($"EcomServer: nova senha de {c.Cliente.Email}: {senha}");
                return Json("");
            });

            app.MapPut("/crm/clientes/PutTrocarSenha", async (HttpContext h) =>
            {
                var c = d.Cliente(h);
                var troca = await Corpo<JObject>(h) ?? new JObject();
                if (!string.Equals((string)troca["SenhaAntiga"], c.Senha, StringComparison.OrdinalIgnoreCase))
                    throw new Erro("Senha atual incorreta");
                var nova = ((string)troca["SenhaNova"] ?? "").ToLowerInvariant();
                if (nova.Length != 40)
                    throw new Erro("Nova senha inválida");
                c.Senha = nova;
                return Json("");
            });

            // E05–E11: addresses; the branch that serves each comes from the branches' CEP ranges.
            app.MapPost("/crm/Enderecos/PostEndereco", async (HttpContext h) =>
            {
                return Json(SalvarEndereco(d, d.Cliente(h), await Corpo<Endereco>(h), true));
            });

            app.MapPut("/v2/crm/enderecos/PutEndereco", async (HttpContext h) =>
            {
                return Json(SalvarEndereco(d, d.Cliente(h), await Corpo<Endereco>(h), false));
            });

            app.MapGet("/v2/crm/enderecos/GetEnderecos", (HttpContext h) => Json(d.Cliente(h).Enderecos));

            app.MapDelete("/v2/crm/enderecos/DeleteEndereco/{cdEndereco}", (int cdEndereco, HttpContext h) =>
            {
                var c = d.Cliente(h);
                if (c.Enderecos.RemoveAll(e => e.CdEndereco == cdEndereco) == 0)
                    throw new Erro("Endereço não encontrado.");
                return Json("");
            });

            app.MapGet("/v2/shop/pedido/GetEnderecos", (HttpContext h) =>
            {
                var c = d.Cliente(h);
                var lista = c.Enderecos.Select(e => EcomCep(d, e, false)).ToList();
                lista.AddRange(c.Enderecos.Where(e => d.Lojas.Any(l => l.Atende(e.Cep, true))).Select(e => EcomCep(d, e, true)));
                lista.AddRange(Retiradas(d));
                return Json(lista);
            });

            app.MapGet("/shop/pedido/empresa/{cdEmpresa}/GetEnderecosVisitante", (HttpContext h) =>
            {
                d.Sessao(h, out _);
                return Json(Retiradas(d));
            });

            app.MapGet("/shop/cesta/GetEndereco", (HttpContext h) =>
            {
                if (!d.Sessao(h, out Conta c) || c.Cesta == null)
                    return Json(null);
                var k = c.Cesta;
                var endereco = c.Enderecos.FirstOrDefault(e => e.CdEndereco == k.CdEndereco);
                return Json(k.Retira || endereco == null ? Retiradas(d).FirstOrDefault(r => r.CdFilialEcom == k.CdFilial) : EcomCep(d, endereco, k.Expressa, k.CdFilial));
            });

            // M23–M24: CEP directory and municipalities.
            app.MapGet("/crm/correios/empresa/{cdEmpresa}/cep/{cep}/GetBairros", (string cep, HttpContext h) =>
            {
                d.Sessao(h, out _);
                return Json(d.Ceps.FirstOrDefault(x => x.cep == Rotinas.RetiraCaracteresNaoNumericos(cep)) ?? throw new Erro("CEP não encontrado"));
            });

            app.MapGet("/crm/correios/estado/{cdUfIbge}/GetMunicipios", (int cdUfIbge, HttpContext h) =>
            {
                d.Sessao(h, out _);
                return Json(d.Municipios.Where(m => m.CdUfIbge == cdUfIbge).OrderBy(m => m.NmMunicipio));
            });

            // M31: the device's push token, kept by token with what came with it and printed (nothing here sends pushes).
            app.MapPost("/crm/dispositivos/PostToken", async (HttpContext h) =>
            {
                var dispositivo = await Corpo<JObject>(h) ?? new JObject();
                d.Dispositivos[(string)dispositivo["Token"] ?? ""] = dispositivo;
                Console.WriteLine($"EcomServer: token do aparelho {dispositivo["Token"]}: IdAplicativo {dispositivo["IdAplicativo"]}, CdEmpresa {dispositivo["CdEmpresa"]}, Logado {dispositivo["Logado"]}");
                return Json("");
            });
        }

        static Endereco SalvarEndereco(Dados d, Conta c, Endereco e, bool novo)
        {
            if (e == null)
                throw new Erro("Informe o endereço.");
            e.Cep = Rotinas.RetiraCaracteresNaoNumericos(e.Cep);
            if (e.Cep.Length != 8)
                throw new Erro("CEP inválido.");
            if (new[] { e.NomeEndereco, e.Estado, e.Cidade, e.Bairro, e.Logradouro, e.Numero }.Any(string.IsNullOrWhiteSpace))
                throw new Erro("Informe os campos obrigatórios do endereço.");
            e.CdCliente = c.Id;
            e.CdFilialEcom = d.LojaDoCep(e.Cep)?.cdFilialEcom;
            if (novo)
            {
                e.CdEndereco = d.Sequencia();
                c.Enderecos.Add(e);
                return e;
            }
            int i = c.Enderecos.FindIndex(x => x.CdEndereco == e.CdEndereco);
            if (i < 0)
                throw new Erro("Endereço não encontrado.");
            c.Enderecos[i] = e;
            return e;
        }

        static EcomCEP EcomCep(Dados d, Endereco e, bool expressa, int? cdFilial = null)
        {
            var loja = cdFilial != null ? d.Loja(cdFilial.Value) : expressa ? d.Lojas.First(l => l.Atende(e.Cep, true)) : d.LojaDoCep(e.Cep);
            return new EcomCEP
            {
                CdEndereco = e.CdEndereco,
                CdFilialEcom = loja?.cdFilialEcom ?? 0,
                NmFilialEcom = loja?.AppNome,
                EnderecoNome = e.NomeEndereco,
                EnderecoObs = $"{e.Logradouro}, {e.Numero}{(string.IsNullOrEmpty(e.Complemento) ? "" : " - " + e.Complemento)} - {e.Bairro}, {e.Cidade}/{e.Estado}",
                EntregaExpressa = expressa,
                vlEntregaExpressa = expressa ? loja.VlEntregaExpressa : null,
                obsEntregaExpressa = expressa ? loja.ObsEntregaExpressa : null
            };
        }

        static List<EcomCEP> Retiradas(Dados d)
        {
            return d.Lojas.Where(l => l.Retirada && l.Bloqueada != true).Select(l => new EcomCEP
            {
                CdFilialEcom = l.cdFilialEcom,
                NmFilialEcom = l.AppNome,
                EnderecoNome = l.AppNome,
                EnderecoObs = l.AppObs
            }).ToList();
        }
    }
}
