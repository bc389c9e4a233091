/*
 * One cashback ledger entry for a customer, holding the amount, product, running balance, coupon
 * id and quantity, with a flag showing whether money was credited.
 */
using System;
using System.ComponentModel.DataAnnotations;
using static Model.Descontos;

namespace Model
{
    public class Cashback
    {
        public Guid cdCliente { get; set; }
        public long nrLancamento { get; set;  }
        public DateTime Data { get; set; }
        public decimal? Valor { get; set; }
        public long? cdProduto { get;set; }
        public string Historico { get; set; }
        public decimal? SaldoCashBackFinal { get; set; }
        public Guid gdCupom { get; set; }
        public decimal? qtItem { get;set; }
        
        public bool RecebeuCashBack
        {
            get
            {
                // A lifted comparison: null Valor gives false, as do zero and negative amounts, so
                // only a positive credit counts.
                return this.Valor > 0;
            }
        }
    }
}
