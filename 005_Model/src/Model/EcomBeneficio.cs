/*
 * Holds a reserve amount and percentage and a benefits total, together with the customer's
 * discount and cashback breakdown.
 */
using Newtonsoft.Json;

namespace Model
{
    public class EcomBeneficio
    {
        /// <summary>
        /// Public fields, not properties. Newtonsoft still serialises public fields by default.
        /// </summary>
        public decimal VlReserva;
        public decimal PrReserva;
        public decimal vlBeneficios;
        public EcomBeneficioCliente Beneficios { get; set; }
    }

    public class EcomBeneficioCliente
    {
        public decimal DescontoValor { get; set; }
        public decimal DescontoPercentual { get; set; }
        public decimal DescontoFixo { get; set; }
        public decimal CashBack { get; set; }
        public decimal TotalDesconto { get; set; }
        public decimal PrDescontoPagamento { get; set; }

        [JsonIgnore]
        public string txtDescontoValor 
        { 
            get
            {
                // N2 follows the current culture. For example, 1234.5 gives "R$ 1,234.50" under
                // en-US and "R$ 1.234,50" under pt-BR.
                return string.Format("R$ {0:N2}", this.DescontoValor);
            }
        }
    }

}
