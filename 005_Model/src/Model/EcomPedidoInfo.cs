/*
 * Carries the choices made for an order: note, freight, branch, address, pickup, payment method
 * and card, change, delivery window, origin, carrier, benefits, PIX data and express delivery.
 * Nearly every field is nullable, so an unset value stays null. AceitaTroca and cdTransportadora
 * are plain ints and default to 0.
 */
using System;
namespace Model
{
    public class EcomPedidoInfo
    {
        public string Obs { get; set; }
        public int AceitaTroca { get; set; }
        public decimal? VlFrete { get; set; }
        public int? CdFilialEcom { get; set; }
        public int? CdClienteEndereco { get; set; }
        public bool? RetiraNaLoja { get; set; }
        public int? CdFormaPagamento { get; set; }
        public string NmFormaPagamento { get; set; }
        public int? CdTefCartao { get; set; }
        public string NmTefCartao { get; set; }
        public decimal? VlTroco { get; set; }
        public int? CdEntrega { get; set; }
        public int? CdJanela { get; set; }
        public DateTime? HrCombinada { get; set; }
        public DateTime? HrCombinadaFim { get; set; }
        public byte? cdOrigem { get; set; }
        public int cdTransportadora { get; set; }
        public EcomBeneficioCliente Beneficios { get; set; }
        public PIX PIX { get; set; }
        public bool? EntregaExpressa { get; set; }
    }
}
