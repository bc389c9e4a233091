/*
 * Plain data holder for a stored card: its code, holder name, number, expiry text and image URL.
 */
namespace Model
{
    public class Cartao
    {
        public int cdTefCartao { get; set; }
        public string NomeCliente { get; set; }
        public string Numero { get; set; }
        public string Validade { get; set; }
        public string UrlImagem { get; set; }
    }

}
