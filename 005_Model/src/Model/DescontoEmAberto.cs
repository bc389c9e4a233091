/*
 * An open customer discount, either a percentage or an amount, with the amount already used, a
 * description, start and expiry dates, and the list of uses recorded against it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Model
{
    public class DescontoEmAberto
    {
        public string CdCliente { get; set; }
        public int Numero { get; set; }
        public decimal? Percentual { get; set; }
        public decimal? Valor { get;set; }
        public decimal? ValorUtilizado{ get;set; }
        public string Historico { get;set; }
        private DateTime? vencimento;
        /// <summary>
        /// Stores and returns the value as given: Convert.ToDateTime on a nullable that holds a
        /// value just unboxes it, and null stays null.
        /// </summary>
        public DateTime? Vencimento {
            get
            {
                if (!this.vencimento.HasValue)
                    return null;
                else
                    return Convert.ToDateTime(this.vencimento);
            }
            set
            {
                this.vencimento = value;
            }
        }
        private DateTime? dataInicio;
        public DateTime? DataInicio {
            get
            {
                if (!this.dataInicio.HasValue)
                    return null;
                else
                    return Convert.ToDateTime(this.dataInicio);
            }
            set
            {
                this.dataInicio = value;
            }
        }

        /// <summary>
        /// Each DescontosUsados entry carries NrDesconto and the amount it took, for this
        /// discount's uses.
        /// </summary>
        public List<DescontosUsados> descontosUsados { get; set; }
    }
}
