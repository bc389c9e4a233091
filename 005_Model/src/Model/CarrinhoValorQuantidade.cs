/*
 * Pairs a cart total with an item count and joins them with a dash in ToString.
 */
namespace Model
{
    public class CarrinhoValorQuantidade
    {
        public decimal VlCarrinho { get; set; }
        public int QtCarrinho { get; set; }
        public override string ToString()
        {
            // Uses the current culture's decimal format, so 12.5 and 3 give "12.5-3" or "12,5-3".
            return this.VlCarrinho.ToString() + "-" + this.QtCarrinho.ToString();
        }
	}
}
