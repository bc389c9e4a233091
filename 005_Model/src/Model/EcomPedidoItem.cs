/*
 * Stores one order line, keyed by company, order and item number, with its product, unit price,
 * ordered quantity and a nullable cancel flag.
 */
namespace Model
{
    public class EcomPedidoItem
    {
        public int CdEmpresa { get; set; }
        public int CdPedido { get; set; }
        public int NrItem { get; set; }
        public long CdProduto { get; set; }
        public string NmProduto { get; set; }
        public decimal Preco { get; set; }
        public decimal QtPedido { get; set; }
        public bool? InCancelado { get; set; }
        public decimal VlTotal
        {
            // Multiplies price by quantity with no discount or fraction factor, so 2.50 × 4 gives
            // 10.00. InCancelado is not checked.
            get { return Preco * QtPedido; }
        }
    }
}
