/*
 * Shared user state for the API and app layers: the current user and the device store behind
 * IUsuarioLocal, which eCommerce.Dal.UsuarioLocal implements.
 */
namespace Util
{
    public static class Global
    {
        public static Model.Usuario UsuarioGlobal { get; set; }
        public static IUsuarioLocal IUsuario { get; set; }
    }

    public interface IUsuarioLocal
    {
        Model.Usuario BuscarUsuarioLocal();
        void SalvarUsuarioLocal(Model.Usuario usuario);
        void ExcluirUsuarioLocal();
    }
}

namespace Util.Enum
{
    /// <summary>
    /// Banner paths carry these values as numbers.
    /// </summary>
    public enum TipoBanner
    {
        BANNER_TV_EMBAIXO = 1,
        Feira_promoção = 2,
        TabClube = 3
    }
}
