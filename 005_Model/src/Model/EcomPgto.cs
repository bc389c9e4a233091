/*
 * Extends EcomPagamento with card fields and a list of child card entries, and turns them into the
 * label and icon a payment list shows. TefCartoes lets one entry group several cards. The
 * constructor starts it empty, and both NomeExibicao and ImgFoto read its Count, so it must not be
 * null when they run. Expandido, NomeExibicao and ImgFoto are not serialized.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Model
{
    public class EcomPgto : EcomPagamento
    {
        public EcomPgto()
        {
            TefCartoes = new List<EcomPgto>();
        }

        public string Numero { get; set; }
        public string NomeCliente { get; set; }
        public DateTime Validade { get; set; }
        public string CodigoSeguranca { get; set; }

        public int? TefCartao { get; set; }
        public int? CdTefCartao { get; set; }
        public string Token { get; set; }
        public decimal? prDesconto { get; set; }
        public string NmTefCartao { get; set; }
        public List<EcomPgto> TefCartoes { get; set; }

        [JsonIgnore]
        public bool Expandido { get; set; }

        [JsonIgnore]
        public string NomeExibicao
        {
            get
            {
                // Online entries are labeled by payment code. Code 70 shows the discount, -999
                // shows a name, and any other code shows the card number with its MM/yyyy expiry.
                if (Online)
                {
                    if (CdFormaPagamento == 70)
                    {
                        // A null prDesconto fails the comparison and gives an empty label. A value
                        // of 12.50 prints as Desconto de 12.5% using the current culture's decimal
                        // separator.
                        if (prDesconto > 0)
                            return string.Format("Desconto de {0:0.##}%", prDesconto);
                        else
                            return "";
                    }
                    else if (CdFormaPagamento == -999)
                    {
                        // Prefers NmFormaPagamento and falls back to NmTefCartao, even when that
                        // is null.
                        if (!String.IsNullOrEmpty(NmFormaPagamento))
                            return NmFormaPagamento;
                        return NmTefCartao;
                    }
                    return string.Format("{0} - Válido até: {1:MM/yyyy}", Numero, Validade);
                }
                // Offline entries with child cards show a name and the child count, so a group of
                // three reads Name (3). NmFormaPagamento is preferred over NmTefCartao.
                if (TefCartoes.Count > 0)
                    return string.Format("{0} ({1})",
                        String.IsNullOrEmpty(NmFormaPagamento) ? NmTefCartao : NmFormaPagamento,
                        TefCartoes.Count);
                if (!String.IsNullOrEmpty(NmTefCartao))
                    return NmTefCartao;
                return NmFormaPagamento;
            }
        }

        public string UrlImagem { get; set; }

        [JsonIgnore]
        public string ImgFoto
        {
            get
            {
                // Grouped entries show an arrow icon that follows Expandido; single entries show
                // their own image URL.
                if (TefCartoes.Count > 0)
                {
                    if (Expandido)
                        return "setaBaixo";
                    return "setaDireita";
                }
                return UrlImagem;
            }
        }

        public bool AguardaConfirmacao { get; set; }
    }
}
