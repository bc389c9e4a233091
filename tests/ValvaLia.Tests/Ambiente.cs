using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Model;
using Xamarin.Forms.Internals;
using Xunit;

// The app's state is static (Util.Global, Api.Servico's base address): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValvaLia.Tests
{
    // Before any test: the backend stand-in (stubs/EcomServer) runs in this process on a free loopback port,
    // ECOM_API_URL points at it, ECOM_APP_DATA at a new temporary folder, and Util.Global.IUsuario keeps the user in memory.
    public static class Ambiente
    {
        /// <summary>
        /// Company code sent with every call in these tests; the server's banner addresses carry it
        /// too (".../118/banners/...").
        /// </summary>
        public const int CdEmpresa = 118;

        public static string UrlApi { get; private set; }

        public static string PastaDados { get; private set; }

        /// <summary>
        /// Runs once, when the test assembly loads and before any test, so every test sees the
        /// server address and the data folder below.
        /// </summary>
        [ModuleInitializer]
        internal static void Iniciar()
        {
            // Port 0 lets the OS pick a free port; Endereco reads back the address actually bound.
            var servidor = EcomServer.Servidor.Iniciar("http://127.0.0.1:0");
            // The trailing slash keeps "api" in the path when relative URIs are resolved against
            // this base.
            UrlApi = EcomServer.Servidor.Endereco(servidor) + "/api/";
            Environment.SetEnvironmentVariable("ECOM_API_URL", UrlApi);
            // A new GUID per run, so no run reads data left by another.
            PastaDados = Path.Combine(Path.GetTempPath(), "valvalia-testes-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(PastaDados);
            Environment.SetEnvironmentVariable("ECOM_APP_DATA", PastaDados);
            // Keeps a store that was already set; only an empty slot gets the in-memory one.
            Util.Global.IUsuario ??= new UsuarioEmMemoria();
        }

        // Logs in as the app does (ViewModelBase.Logar: SHA1 of the password; a valid CPF goes in Cpf, else Email) and makes it the current user.
        public static Task<Usuario> Logar(string emailOuCpf, string senha) => new eCommerce.ViewModel.ViewModelBase().Logar(emailOuCpf, senha, CdEmpresa);

        // Registers a new customer (no points, no orders, no address; password 2468) on the server only.
        public static Task<Cliente> NovoCadastro()
        {
            // The e-mail is built from the CPF, so both are new for every customer.
            var cpf = CpfAleatorio();
            return Api.Cliente.CadastrarPostAsync(new Cliente
            {
                Nome = "Teste",
                NomeCompleto = "Cliente de Teste",
                Cpf = cpf,
                Email = $"teste{cpf}@valvalia.com.br",
                Senha = "2468",
                Celular = "0",
                CdEmpresa = CdEmpresa
            });
        }

        // Registers a new customer and logs in as him.
        public static async Task<Usuario> NovoCliente()
        {
            var cliente = await NovoCadastro();
            return await Logar(cliente.Email, cliente.Senha);
        }

        // A new address of the current customer in São Paulo (by default "Casa", served by branch 1).
        public static Task<Endereco> NovoEndereco(string nome = "Casa", string cep = "01310-100", string bairro = "Bela Vista", string logradouro = "Avenida Paulista") =>
            Api.Endereco.EnderecoPostAsync(new Endereco
            {
                NomeEndereco = nome, Cep = cep, Estado = "SP", Cidade = "São Paulo", CdMunicipio = 3550308,
                Bairro = bairro, Logradouro = logradouro, Numero = "10"
            });

        // Opens the cart at branch 1 for the address, holding the items given.
        public static async Task AbrirCarrinho(int cdEndereco, params (string nome, int qt)[] itens)
        {
            await Api.Ecommerce.IniciarCarrinhoPostAsync(new EcomPedidoInfo { CdClienteEndereco = cdEndereco, CdFilialEcom = 1 });
            foreach (var (nome, qt) in itens)
                await Colocar(nome, qt);
        }

        // A new address "Casa" served by branch 1 and the cart open there with the items given; the address.
        public static async Task<int> CarrinhoEmCasa(params (string nome, int qt)[] itens)
        {
            var casa = await NovoEndereco();
            // AbrirCarrinho always opens at branch 1, so the default address must be served by it.
            Assert.Equal(1, casa.CdFilialEcom);
            await AbrirCarrinho(casa.CdEndereco.Value, itens);
            return casa.CdEndereco.Value;
        }

        // Adds qt of the first product of branch 1 found by the name to the cart.
        public static async Task Colocar(string nome, int qt)
        {
            // First() throws when branch 1 has no product matching the name.
            var produto = (await Api.Ecommerce.ListaProdutosGetAsync(CdEmpresa, 1, new EcomFiltro { Produto = nome })).First();
            produto.QtdInteira = qt;
            await Api.Ecommerce.EnviarProdutoPostAsync(produto, 1);
        }

        // The order of what the cart holds, in cash (change for R$ 100), in branch 1's first delivery window; its number.
        public static async Task<string> Pedir(int cdEndereco)
        {
            // Throws when the address has no delivery window at all.
            var janela = (await Api.Ecommerce.ListaJanelasEntrega_v2_GetAsync(1, cdEndereco)).First().Janelas.First();
            return await Api.Ecommerce.EfetuarPedidoComInfoPostAsync(new EcomPedidoInfo
            {
                CdFormaPagamento = 1, NmFormaPagamento = "Dinheiro", VlTroco = 100, AceitaTroca = 1, cdOrigem = 1,
                CdEntrega = janela.CdEntrega, CdJanela = janela.CdJanela, HrCombinada = janela.DtInicio, HrCombinadaFim = janela.DtFim
            });
        }

        /// <summary>
        /// A random CPF with valid check digits: nine random digits, then two digits by mod 11.
        /// E.g. 123456789: sum 210, 210 % 11 = 1 &lt; 2 gives 0; then 1234567890 gives 255 % 11 =
        /// 2, so 11 - 2 = 9; the result is 12345678909.
        /// </summary>
        public static string CpfAleatorio()
        {
            var d = Enumerable.Range(0, 9).Select(_ => Random.Shared.Next(10)).ToList();
            for (int n = 9; n < 11; n++)
            {
                // The weights fall from n + 1 to 2: 10..2 for the first check digit, 11..2 for the
                // second.
                int resto = Enumerable.Range(0, n).Sum(i => d[i] * (n + 1 - i)) % 11;
                d.Add(resto < 2 ? 0 : 11 - resto);
            }
            return string.Concat(d);
        }

        /// <summary>
        /// Keeps the saved user in memory only, so logging in writes nothing to disk; after
        /// ExcluirUsuarioLocal, BuscarUsuarioLocal returns null.
        /// </summary>
        class UsuarioEmMemoria : Util.IUsuarioLocal
        {
            Usuario usuario;

            public Usuario BuscarUsuarioLocal() => usuario;

            public void SalvarUsuarioLocal(Usuario u) => usuario = u;

            public void ExcluirUsuarioLocal() => usuario = null;
        }
    }

    // A test on a new phone: its own data folder (ECOM_APP_DATA), no address or filter chosen; afterwards the device is
    // reset and the data folder, the user store and the push token are as before.
    public abstract class NovoAparelho : IDisposable
    {
        /// <summary>
        /// Taken at construction, so Dispose puts back this store even when a test swaps it
        /// (ECommerceRegrasTests uses eCommerce.Dal.UsuarioLocal).
        /// </summary>
        readonly Util.IUsuarioLocal usuarioLocal = Util.Global.IUsuario;
        protected readonly string pasta;
        protected readonly Device.Phone phone = new Device.Phone();

        protected NovoAparelho()
        {
            // The folder is named after the test class and unique for each test instance.
            pasta = Directory.CreateTempSubdirectory("valvalia-" + GetType().Name + "-").FullName;
            Environment.SetEnvironmentVariable("ECOM_APP_DATA", pasta);
            // Clears the address and filter a previous test chose; they are static.
            eCommerce.Global.EcomEndereco = null;
            eCommerce.Global.EcomFiltro = null;
        }

        public void Dispose()
        {
            DeviceHost.Reset();
            eCommerce.Global.FirebaseToken = null;
            // Back to the shared folder made by Ambiente.Iniciar.
            Environment.SetEnvironmentVariable("ECOM_APP_DATA", Ambiente.PastaDados);
            Util.Global.IUsuario = usuarioLocal;
        }

        // Runs the commands on the phone; the screen after the last.
        protected string Do(params string[] comandos)
        {
            // Null when no command is given.
            string tela = null;
            foreach (var comando in comandos)
                tela = phone.Do(comando);
            return tela;
        }

        // Starts the app twice (the tutorial, then no saved user): the Login page.
        protected string PassarDoTutorial()
        {
            // The first start shows the tutorial; the second finds no saved user and stops on
            // Login.
            phone.Start();
            var tela = phone.Start();
            Assert.StartsWith("== Login ==", tela);
            return tela;
        }

        // On the Login page: types the e-mail or CPF and the password and taps Entrar; the screen after.
        protected string EntrarNoLogin(string login, string senha = "2468") => Do("type entryEmail " + login, "type entrySenha " + senha, "tap Entrar");

        // The current user's main tabs, opened as the log-in opens them.
        protected static void AbrirAbas() => DeviceHost.Run(() => { eCommerce.Global.NavigationService.NavigateToTabMainPage(false); });
    }
}
