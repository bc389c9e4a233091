using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xunit;

// The app's state is static (Util.Global, Api.Servico's base address): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValvaLia.Tests
{
    // Before any test: the backend stand-in (stubs/EcomServer) runs in this process on a free loopback port,
    // ECOM_API_URL points at it, ECOM_APP_DATA at a new temporary folder, and Util.Global.IUsuario keeps the user in memory.
    public static class Ambiente
    {
        public const int CdEmpresa = 118;

        public static string UrlApi { get; private set; }

        public static string PastaDados { get; private set; }

        [ModuleInitializer]
        internal static void Iniciar()
        {
            var servidor = EcomServer.Servidor.Iniciar("http://127.0.0.1:0");
            UrlApi = EcomServer.Servidor.Endereco(servidor) + "/api/";
            Environment.SetEnvironmentVariable("ECOM_API_URL", UrlApi);
            PastaDados = Path.Combine(Path.GetTempPath(), "valvalia-testes-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(PastaDados);
            Environment.SetEnvironmentVariable("ECOM_APP_DATA", PastaDados);
            Util.Global.IUsuario ??= new UsuarioEmMemoria();
        }

        // Logs in as the app does (SHA1 of the password; a valid CPF goes in Cpf, else Email) and makes it the current user.
        public static async Task<Model.Usuario> Logar(string emailOuCpf, string senha)
        {
            var cpf = Util.Rotinas.CpfValido(emailOuCpf);
            var usuario = await Api.Usuario.UsuarioPostAsync(new Model.Usuario
            {
                Email = cpf ? null : emailOuCpf,
                Cpf = cpf ? Util.Rotinas.RetiraCaracteresNaoNumericos(emailOuCpf) : null,
                Senha = Util.Rotinas.SHA1(senha),
                CdEmpresa = CdEmpresa
            }, true);
            Util.Global.UsuarioGlobal = usuario;
            return usuario;
        }

        // Registers a new customer (no points, no orders, no address) and logs in as him.
        public static async Task<Model.Usuario> NovoCliente()
        {
            var cpf = CpfAleatorio();
            var cliente = await Api.Cliente.CadastrarPostAsync(new Model.Cliente
            {
                Nome = "Teste",
                NomeCompleto = "Cliente de Teste",
                Cpf = cpf,
                Email = $"teste{cpf}@valvalia.com.br",
                Senha = "2468",
                Celular = "0",
                CdEmpresa = CdEmpresa
            });
            return await Logar(cliente.Email, cliente.Senha);
        }

        public static string CpfAleatorio()
        {
            var d = Enumerable.Range(0, 9).Select(_ => Random.Shared.Next(10)).ToList();
            for (int n = 9; n < 11; n++)
            {
                int resto = Enumerable.Range(0, n).Sum(i => d[i] * (n + 1 - i)) % 11;
                d.Add(resto < 2 ? 0 : 11 - resto);
            }
            return string.Concat(d);
        }

        class UsuarioEmMemoria : Util.IUsuarioLocal
        {
            Model.Usuario usuario;

            public Model.Usuario BuscarUsuarioLocal() => usuario;

            public void SalvarUsuarioLocal(Model.Usuario u) => usuario = u;

            public void ExcluirUsuarioLocal() => usuario = null;
        }
    }
}
