/*
 * A delivery address or pickup point for an order, with the branch that serves it, payment
 * methods, a selected flag and express delivery options. A null CdEndereco marks a pickup point,
 * and that drives both the note text and the pickup check. The express price is shown only when
 * express delivery is on and the price is non-zero.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using static Model.Descontos;

namespace Model
{
    public class EcomCEP
    {
        public int CdFilialEcom { get; set; }
        public int? CdEndereco { get; set; }
        public string EnderecoNome { get; set; }
        public string EnderecoObs { get; set; }

        public string NmFilialEcom { get; set; }
        public string EnderecoAviso { get; set; }

        public List<EcomPagamento> FormasPagamento { get; set; }
        public bool Selecionado { get; set; }

        [JsonIgnore]
        public string EnderecoObsComFilial
        {
            get
            {
                // A pickup point shows only its own note. A delivery address also gets the serving
                // branch's name, or an out-of-area line when no branch is named.
                if (this.EnderecoDeRetirada) return this.EnderecoObs;
                return !String.IsNullOrEmpty(this.NmFilialEcom) ?
                            EnderecoObs + "\nAtendido por: " + this.NmFilialEcom :
                            EnderecoObs + "\nFora da área de atendimento";
            }

        }
        public bool EntregaExpressa { get; set; }
        public string obsEntregaExpressa { get; set; }
        public decimal? vlEntregaExpressa { get; set; }
        
        public string TxtVlEntregaExpressa {
            get
            {
                // This property has no [JsonIgnore], so it is serialised too. A null price formats
                // as an empty slot, giving "R$ ".
                return string.Format("R$ {0:N2}", this.vlEntregaExpressa);
            }
        }
        [JsonIgnore]
        public bool EnderecoDeRetirada
        {
            get
            {
                // Pickup is inferred from the absence of an address code, not from a separate
                // flag.
                return CdEndereco.HasValue == false;
            }
        }

        [JsonIgnore]
        public bool ExibeValorFreteSelecaoEndereco 
        {
            get
            {
                // GetValueOrDefault turns a null price into 0, so a null price hides the price
                // just as zero does.
                if (EntregaExpressa && vlEntregaExpressa.GetValueOrDefault() != 0)
                    return true;
                else
                    return false;
            }
        }

    }
}
