using System.IO;
using System.Threading.Tasks;
using SQLite;
using Xamarin.Essentials;

namespace eCommerce.Dal
{
    // Banco local do app (SQLite) na pasta de dados do app; a chave de cada tabela é a propriedade Id.
    public class AcessoDados<T> where T : new()
    {
        protected SQLiteConnection Conectar()
        {
            var conexao = new SQLiteConnection(Path.Combine(FileSystem.AppDataDirectory, "eCommerce.db3"));
            conexao.CreateTable<T>(CreateFlags.ImplicitPK);
            return conexao;
        }

        public Task UpdateItemAsync(T item)
        {
            using (var conexao = Conectar())
                conexao.InsertOrReplace(item);
            return Task.CompletedTask;
        }
    }
}
