/*
 * Holds cdFilial, an amount and a description for a PIX payment.
 */
namespace Model
{
    public class PagamentoPIX
    {
        public int cdFilial { get; set; }
        public decimal Valor { get; set; }
        public string Descricao { get; set; }
    }
}
