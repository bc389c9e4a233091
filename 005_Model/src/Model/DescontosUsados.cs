/*
 * One recorded use of a discount: which discount and use number, the amount taken, a description,
 * the coupon id and an optional date.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Model
{
    public class DescontosUsados
    {
        public string CdCliente { get; set; }
        public int NrDesconto { get; set; }
        public int NrDescontoUsado { get; set; }
        public decimal ValorUtilizado { get; set; }
        public string Historico { get; set; }
        public string GdGupom { get; set; }
        private DateTime? dataUtilizacao;
        public DateTime? DataUtilizacao
        {
            // Returns the stored value unchanged, with null staying null and a set date unboxed by
            // Convert.ToDateTime.
            get
            {
                if (!this.dataUtilizacao.HasValue)
                    return null;
                else
                    return Convert.ToDateTime(this.dataUtilizacao);
            }
            set
            {
                this.dataUtilizacao = value;
            }
        }
    }
}
