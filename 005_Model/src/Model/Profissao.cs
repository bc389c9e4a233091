/*
 * Holds a Codigo, a Nome and a TipoRegistro string.
 */
namespace Model
{
    public class Profissao
    {
        public int Codigo { get; set; }
        public string Nome { get; set; }
        public string TipoRegistro { get; set; }
    }
}
