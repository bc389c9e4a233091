/*
 * A payment method with flags for change request and online payment, whose ToString returns its
 * name for display in lists.
 */
namespace Model
{
    public class EcomPagamento
    {
        public int CdFormaPagamento { get; set; }
        public string NmFormaPagamento { get; set; }
        public bool PedeTroco { get; set; }
        public bool Online { get; set; }

        public override string ToString()
        {
            return NmFormaPagamento;
        }       
    }

}
