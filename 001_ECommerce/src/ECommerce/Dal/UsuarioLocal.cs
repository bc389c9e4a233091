/*
 * Keeps the signed-in user in the device's SQLite table, using the Conectar connection inherited
 * from AcessoDados. Each call opens and disposes its own connection.
 */
namespace eCommerce.Dal
{
    // O usuário logado guardado no aparelho: no máximo um.
    public class UsuarioLocal : AcessoDados<Model.Usuario>, Util.IUsuarioLocal
    {
        public Model.Usuario BuscarUsuarioLocal()
        {
            using (var conexao = Conectar())
                return conexao.Table<Model.Usuario>().FirstOrDefault();
        }

        public void SalvarUsuarioLocal(Model.Usuario usuario)
        {
            using (var conexao = Conectar())
            {
                // The table is emptied before the insert, so it holds at most one row.
                // BuscarUsuarioLocal returns that row, or null when the table is empty.
                conexao.DeleteAll<Model.Usuario>();
                conexao.Insert(usuario);
            }
        }

        public void ExcluirUsuarioLocal()
        {
            using (var conexao = Conectar())
                conexao.DeleteAll<Model.Usuario>();
        }
    }
}
