// Stands in for the app's real backend (the e-commerce/CRM API of company 118): a small in-memory replacement.
// Entry points:
//   dotnet run --project stubs/EcomServer -- --urls http://127.0.0.1:5080   (that address when none is given; also ASPNETCORE_URLS)
//   Servidor.Iniciar("http://127.0.0.1:0") starts it in-process (port 0 = any free port) and returns the running app;
//   Servidor.Endereco(app) is its address ("http://127.0.0.1:PORT"); the app's ECOM_API_URL is that + "/api/".
// The data comes from dados.json beside the assembly (setting ECOM_DADOS names another file); "@N" in it is today + N days.
// Paths are served with and without the "/api" prefix, "//" collapsed; business errors are 400 {"Message": "..."}.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace EcomServer
{
    public static class Servidor
    {
        public static void Main(string[] args)
        {
            Criar(args).Run();
        }

        public static WebApplication Iniciar(string url)
        {
            var app = Criar(new[] { "--urls", url });
            app.Start();
            return app;
        }

        public static string Endereco(WebApplication app)
        {
            return app.Urls.First();
        }

        static WebApplication Criar(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.AddFilter("Microsoft", LogLevel.Warning);
            builder.Logging.AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            var app = builder.Build();

            var arquivo = builder.Configuration["ECOM_DADOS"] ?? Path.Combine(AppContext.BaseDirectory, "dados.json");
            var dados = Dados.Carregar(arquivo);
            var trava = new SemaphoreSlim(1);

            app.Use(async (h, proximo) =>
            {
                var caminho = Regex.Replace(h.Request.Path.Value ?? "/", "/{2,}", "/");
                if (caminho.StartsWith("/api/", StringComparison.OrdinalIgnoreCase))
                    caminho = caminho.Substring(4);
                h.Request.Path = caminho;

                await trava.WaitAsync();
                try
                {
                    await proximo();
                }
                catch (Erro ex)
                {
                    await Json(new Mensagem { Message = ex.Message }, ex.Status).ExecuteAsync(h);
                }
                catch (JsonException ex)
                {
                    await Json(new Mensagem { Message = "Requisição inválida: " + ex.Message }, 400).ExecuteAsync(h);
                }
                finally
                {
                    trava.Release();
                }
            });
            app.UseRouting();

            RotasConta.Mapear(app, dados);
            RotasLoja.Mapear(app, dados);
            RotasClube.Mapear(app, dados);
            return app;
        }

        static readonly JsonSerializerSettings Config = new JsonSerializerSettings { ContractResolver = new Contrato() };

        public static IResult Json(object valor, int status = 200)
        {
            return Results.Text(JsonConvert.SerializeObject(valor, Config), "application/json", Encoding.UTF8, status);
        }

        public static async Task<T> Corpo<T>(HttpContext h)
        {
            using var leitor = new StreamReader(h.Request.Body);
            return Ler<T>(await leitor.ReadToEndAsync());
        }

        public static T Ler<T>(string texto)
        {
            return string.IsNullOrWhiteSpace(texto) ? default : JsonConvert.DeserializeObject<T>(texto, Config);
        }

        public static T Copia<T>(T valor)
        {
            return Ler<T>(JsonConvert.SerializeObject(valor, Config));
        }

        // The models' read-only properties are computed by the client; QtdInteira* would rewrite QtPedido when read.
        class Contrato : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo membro, MemberSerialization modo)
            {
                var p = base.CreateProperty(membro, modo);
                if (!p.Writable || p.PropertyName.StartsWith("QtdInteira"))
                    p.Ignored = true;
                return p;
            }
        }
    }

    public class Mensagem
    {
        public string Message { get; set; }
    }

    public class Erro : Exception
    {
        public int Status { get; }

        public Erro(string mensagem, int status = 400) : base(mensagem)
        {
            Status = status;
        }
    }
}
