/*
 * Gathers the data of one payment transaction. This covers the operator, order references,
 * installments, amount, NSU and authorization codes, return text, the card used, origin,
 * fingerprint, QR code details with a validity in minutes, the waiting time, PIX data and the
 * client IP. TextContent is a plain property over a private field, with no checks on read or
 * write.
 */
using System;
namespace Model
{
    public class EcomTransacao
    {
        public int? Operadora { get; set; }
        public string NumeroPedido { get; set; }
        public string CodigoPedido { get; set; }
        public byte? QtParcelas { get; set; }
        public decimal? Valor { get; set; }
        public string NSU { get; set; }
        public string NSUAdquirente { get; set; }
        public string Autorizacao { get; set; }
        public string IdTransacao { get; set; }
        public string Retorno { get; set; }
        public EcomPgto CartaoCredito { get; set; }
        public int TipoParcelamento { get; set; }
        public byte? cdOrigem { get; set; }
        public string Fingerprint { get; set; }
        public string QrCode { get; set; }
        public string QrCodeUrl { get; set; }
        public int ValidadeMinutos { get; set; }
        public DateTime? dtAguardaPagamento { get; set; }

        public PagamentoPIX PIX { get; set; }
        private string textContent;
        public string TextContent
        {
            get
            {
                return textContent;
            }
            set
            {
                this.textContent = value;
            }
        }
        public string IpCliente { get; set; }
    }
}
