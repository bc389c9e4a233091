/*
 * Holds a code plus NmRestricaoProduto and NmRestricaoCliente texts.
 */
namespace Model
{
    public class Restricao
    {
        public int Codigo { get; set; }
        public string NmRestricaoProduto { get; set; }
        public string NmRestricaoCliente { get; set; }
        
    }
}
