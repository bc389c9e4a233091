/*
 * PIX charge record: ids, the key, the QR code text and its URL, the requested and paid amounts,
 * the validity in minutes, the timestamp, the fee, and type, status and authorization strings.
 */
using System;

namespace Model
{
    public class TransacaoPIX
    {
        public string IdTransacao { get; set; }
        public string IdConta { get; set; }
        public string ChavePIX { get; set; }
        public string QrCode { get; set; }
        public string QrCodeUrl { get; set; }
        public decimal Valor { get; set; }
        public decimal? ValorPago { get; set; }
        public int ValidadeMinutos { get; set; }
        /// <summary>
        /// DateTimeOffset keeps the offset along with the time, unlike the DateTime fields in
        /// Transacao.
        /// </summary>
        public DateTimeOffset Data { get; set; }
        public string IdComprovante { get; set; }
        public decimal Taxa { get; set; }
        public string Tipo { get; set; }
        public string Status { get; set; }
        public string Autorizacao { get; set; }
    }
}
